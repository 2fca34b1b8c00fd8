// Stand-in for the Unity engine: WWWForm, WWW (compiles only) and UnityWebRequest (a real form POST through HttpClient).
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	// The legacy request class; only its shape is needed, nothing sends it.
	public class WWW
	{
		public WWW(string url, WWWForm form) { this.url = url; }
		public string url { get; private set; }
		public string error { get { return "WWW is not supported"; } }
		public string text { get { return ""; } }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public string text { get; internal set; } = "";
	}

	// Send() finishes the request before it returns; isError means no answer (an HTTP error code is not one).
	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient sClient = new HttpClient();
		WWWForm mForm;

		public string url { get; set; }
		public bool isDone { get; private set; }
		public bool isError { get; private set; }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public DownloadHandler downloadHandler { get; } = new DownloadHandler();

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest { url = uri, mForm = formData };
		}

		public void Send()
		{
			try
			{
				using (HttpResponseMessage r = sClient.PostAsync(url, new FormUrlEncodedContent(mForm.mFields)).GetAwaiter().GetResult())
				{
					responseCode = (long)r.StatusCode;
					downloadHandler.text = r.Content.ReadAsStringAsync().GetAwaiter().GetResult();
				}
			}
			catch (Exception e)
			{
				isError = true;
				error = e is HttpRequestException h && h.InnerException != null ? h.InnerException.Message : e.Message;
			}
			isDone = true;
		}

		// The answer is already read; only the form is let go.
		public void Dispose() { mForm = null; }
	}
}

using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// What a player does and sees, by object path (names from the root joined by '/'; "Name#2" is the
	/// second child of that name).
	/// </summary>
	public static class Commands
	{
		public static GameObject find(GameObject root, string path)
		{
			Transform t = root.transform;
			if (!string.IsNullOrEmpty(path))
			{
				foreach (string name in path.Split('/'))
				{
					t = child(t, name);
					if (t == null) return null;
				}
			}
			return t.gameObject;
		}

		/// <summary>
		/// Presses the button at path as a tap would: only when it is shown and live, and not while
		/// SuperUI's full-screen processing layer covers it (only SuperUI's error popup lies above).
		/// </summary>
		public static bool click(GameObject root, string path)
		{
			GameObject processing = find(root, "Canvas/SuperUI/Processing");
			if (processing != null && processing.activeInHierarchy && !path.StartsWith("Canvas/SuperUI/")) return false;
			GameObject go = find(root, path);
			Button button = go == null ? null : go.GetComponent<Button>();
			if (button == null || !isLive(button)) return false;
			button.onClick.Invoke();
			return true;
		}

		/// <summary>
		/// The active objects under path, one a line: texts, live or greyed buttons, image sprites and fills.
		/// </summary>
		public static string print(GameObject root, string path = null)
		{
			GameObject go = find(root, path);
			if (go == null) return "nothing at " + path + "\n";
			StringBuilder sb = new StringBuilder();
			print(go.transform, 0, sb);
			return sb.Length == 0 ? path + " is not shown\n" : sb.ToString();
		}

		public static bool isLive(Button pButton)
		{
			if (!pButton.gameObject.activeInHierarchy || !pButton.enabled || !pButton.interactable) return false;
			for (Transform t = pButton.transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && !group.interactable) return false;
			}
			return true;
		}

		static Transform child(Transform pParent, string pName)
		{
			int mark = pName.LastIndexOf('#');
			int nth;
			if (mark < 0 || !int.TryParse(pName.Substring(mark + 1), out nth)) nth = 1;
			else pName = pName.Substring(0, mark);
			for (int i = 0; i < pParent.childCount; i++)
			{
				if (pParent.GetChild(i).name == pName && --nth == 0) return pParent.GetChild(i);
			}
			return null;
		}

		static void print(Transform t, int pDepth, StringBuilder sb)
		{
			if (!t.gameObject.activeInHierarchy) return;
			sb.Append(' ', pDepth * 2).Append(t.name);
			Text text = t.GetComponent<Text>();
			if (text != null && text.enabled) sb.Append(" \"").Append(text.text).Append('"');
			Button button = t.GetComponent<Button>();
			if (button != null) sb.Append(isLive(button) ? " [button]" : " [button off]");
			Image image = t.GetComponent<Image>();
			if (image != null && image.enabled)
			{
				if (image.sprite != null) sb.Append(" <").Append(image.sprite.name).Append('>');
				if (image.fillAmount < 1f) sb.Append(" fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
			}
			sb.Append('\n');
			for (int i = 0; i < t.childCount; i++)
			{
				print(t.GetChild(i), pDepth + 1, sb);
			}
		}
	}
}

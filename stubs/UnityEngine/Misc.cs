// Stand-in for the Unity engine: Debug, Application, Input, attributes, and plain assets and components (audio, material, sprite, particles, canvas group).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}

	public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
	}

	public static class Input
	{
		/// <summary>
		/// Always false here, unlike Unity, which is true on the frame the button is released.
		/// </summary>
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	public class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;
		public HeaderAttribute(string header) { this.header = header; }
	}

	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public class GUIContent
	{
		public string text, tooltip;
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
	}

	public class Sprite : Object { }

	public class Material : Object
	{
		/// <summary>
		/// Ignores its arguments, unlike Unity, which sets the named float on the material's
		/// shader.
		/// </summary>
		public void SetFloat(string name, float value) { }
	}

	// A clip of the given length; a played clip counts as playing for that long (unscaled time).
	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop, mute, playOnAwake = true;
		bool mPlaying;
		float mEnd;

		public bool isPlaying { get { return mPlaying && enabled && gameObject.activeInHierarchy && (loop || Time.unscaledTime < mEnd); } }
		public void Play() { if (clip != null) start(clip); }
		public void PlayOneShot(AudioClip c) { if (c != null) start(c); }
		public void Stop() { mPlaying = false; }

		void start(AudioClip c)
		{
			if (!enabled || !gameObject.activeInHierarchy) return;
			mEnd = Mathf.Max(isPlaying ? mEnd : 0f, Time.unscaledTime + c.length);
			mPlaying = true;
		}
	}

	public class ParticleSystem : Component { }

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool interactable = true;
	}
}

// Stand-in for the Unity engine (UnityEngine): application, screen, resources, time, sound and logging.
// Settings: UNITY_DATA_PATH is the data folder (persistentDataPath), UNITY_SCREEN the screen size as WxH.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WerewolfGameMaster");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void Quit()
		{
			EngineLoop.quitRequested = true;
		}

		/// <summary>
		/// This stub only logs the address, while Unity opens it in the browser.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("Opening web page: " + url);
		}
	}

	public enum ScreenOrientation
	{
		Portrait,
		LandscapeLeft
	}

	public static class Screen
	{
		public static int width { get; private set; }
		public static int height { get; private set; }

		public static ScreenOrientation orientation => width >= height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;

		static Screen()
		{
			Reset();
		}

		/// <summary>
		/// Takes the size from UNITY_SCREEN ("1920x1080" when unset).
		/// </summary>
		internal static void Reset()
		{
			string[] size = (Environment.GetEnvironmentVariable("UNITY_SCREEN") ?? "1920x1080").Split('x');
			SetResolution(int.Parse(size[0]), int.Parse(size[1]), true);
		}

		/// <summary>
		/// The fullscreen argument is ignored, and the new size holds at once; Unity applies the
		/// change when the current frame ends.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>
		/// Reads Resources/&lt;path&gt;.bytes shipped next to the assembly; null when there is none.
		/// </summary>
		public static Object Load(string path)
		{
			string file = Path.Combine(Path.GetDirectoryName(typeof(Resources).Assembly.Location), "Resources", path + ".bytes");
			return File.Exists(file) ? new TextAsset { name = path, bytes = File.ReadAllBytes(file) } : null;
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public class AudioClip : Object
	{
	}

	public static class AudioSource
	{
		/// <summary>
		/// This stub only logs the clip's name and plays no sound.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			Debug.Log("Playing sound: " + (clip == null ? "(none)" : clip.name));
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message, Exception inner = null) : base(message, inner)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}
}

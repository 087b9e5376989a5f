// Stand-in for UnityEngine.Application, Time, Input and Screen (Unity engine): paths and player settings of this desktop,
// the loop's fixed-step clock, the pointer state the host sets, a 720 x 1280 screen.
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
	public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

	public static class Application
	{
		static string persistent;
		public static string version { get; set; } = "1.0";
		public static string productName { get; set; } = "Game";
		public static string identifier { get; set; } = "com.company.game";
		public static ThreadPriority backgroundLoadingPriority;
		public static string dataPath => Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		public static string persistentDataPath => persistent ?? (persistent = Folder(Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "player")));
		public static string temporaryCachePath => Folder(Path.Combine(persistentDataPath, "cache"));
		static string Folder(string path) { Directory.CreateDirectory(path); return path; }

		public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
			: OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

		public static SystemLanguage systemLanguage
		{
			get
			{
				string n = "English";
				try
				{
					var c = CultureInfo.CurrentUICulture;
					string iso = c.TwoLetterISOLanguageName;
					if (iso == "zh") return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
					if (iso == "nb" || iso == "nn") n = "Norwegian";
					else if (iso != "iv") n = CultureInfo.GetCultureInfo(iso).EnglishName;
				}
				catch (CultureNotFoundException) { }
				return Enum.TryParse(n, out SystemLanguage l) ? l : SystemLanguage.Unknown;
			}
		}

		public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.scenes.ContainsKey(levelName);
		/// <summary>
		/// Only records and logs the URL; Unity opens it in the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { EngineHost.OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
		public static void Quit() => Engine.quitRequested = true;
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
		{
			EngineHost.Post(() => delegateMethod("", false, "unsupported"));
			return false;
		}

		internal static void Reset() => persistent = null;
	}

	public static class Time
	{
		public static float time => (float)Engine.time;
		/// <summary>
		/// A fixed step each frame here, where Unity gives the measured time of the last frame.
		/// </summary>
		public static float deltaTime => Engine.Step;
		public static float unscaledDeltaTime => Engine.Step;
		public static float fixedDeltaTime => Engine.Step;
	}

	public static class Input
	{
		static bool held;
		static int downFrame = -1;
		public static Vector3 mousePosition { get; private set; }
		public static bool multiTouchEnabled;
		/// <summary>
		/// Only the left button (0) is ever reported; other buttons always read false here, unlike
		/// Unity.
		/// </summary>
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonDown(int button) => button == 0 && downFrame == Engine.frame;

		internal static void Press(float x, float y) { held = true; downFrame = Engine.frame + 1; mousePosition = new Vector3(x, y, 0); }
		internal static void Move(float x, float y) => mousePosition = new Vector3(x, y, 0);
		internal static void Release() => held = false;
		internal static void Reset() { held = false; downFrame = -1; mousePosition = Vector3.zero; }
	}

	public static class Screen
	{
		public static int width => 720;
		public static int height => 1280;
	}
}

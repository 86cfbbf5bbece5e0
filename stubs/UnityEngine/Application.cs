// Plain stand-in for the Unity engine's platform services: Application, Time, Input, Screen, Debug, PlayerPrefs, WWW, Handheld, SystemInfo, attributes (Unity cannot be had here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor, Android }

	public static class Application
	{
		/// <summary>
		/// Fixed to WindowsEditor and settable here, unlike Unity, where the runtime reports the
		/// platform and the property is read-only.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.WindowsEditor;
		public static string loadedLevelName { get; internal set; } = "";
		public static readonly List<string> openedURLs = new();
		public static bool quitCalled;
		public static void LoadLevel(string name) => Engine.pendingLevel = name;	// at the end of the frame
		/// <summary>
		/// Only records and logs the URL here, unlike Unity, which opens it with the platform's
		/// handler.
		/// </summary>
		public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("Application.OpenURL: " + url); }
		/// <summary>
		/// Only sets quitCalled and logs here, where Unity shuts the player down.
		/// </summary>
		public static void Quit() { quitCalled = true; Debug.Log("Application.Quit"); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
	}

	/// <summary>
	/// Fixed, settable sizes here, unlike Unity, where these report the actual screen or window
	/// size.
	/// </summary>
	public static class Screen { public static int width = 1280, height = 720; }

	public static class SystemInfo { public static string deviceUniqueIdentifier = "device-1"; }

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message ?? "Null");
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogException(Exception e)
		{
			Engine.exceptions.Add(e);
			Console.WriteLine(string.Join("\n", e.ToString().Split('\n').Where(l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_") && !l.Contains("UnityEngine.Engine."))));
		}
	}

	public enum KeyCode { Space, Escape, A, Q, W }

	// The host feeds it: a press shows as down on the next frame (and a key as up on the frame after).
	public static class Input
	{
		static bool mouseDown, mouseNext;
		static HashSet<KeyCode> down = new(), up = new(), downNext = new(), upNext = new();
		public static Vector3 mousePosition { get; private set; }
		/// <summary>
		/// Only button 0 ever reads as pressed here, while Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static void SetMousePosition(Vector3 position) => mousePosition = position;
		public static void PressMouse() => mouseNext = true;
		public static void PressKey(KeyCode key) => downNext.Add(key);
		internal static void BeginFrame()
		{
			mouseDown = mouseNext; mouseNext = false;
			(down, downNext) = (downNext, new HashSet<KeyCode>());
			(up, upNext) = (upNext, new HashSet<KeyCode>(down));
		}
		internal static void EndFrame() { mouseDown = false; down.Clear(); up.Clear(); }
		internal static void Clear() { EndFrame(); mouseNext = false; downNext.Clear(); upNext.Clear(); mousePosition = Vector3.zero; }
	}

	// Kept in the file at path (set it before first use), written on every change.
	public static class PlayerPrefs
	{
		public static string path = "player.prefs";
		static readonly object sync = new();
		static Dictionary<string, string> prefs;	// value = type letter (i, f, s) + text
		static string loaded;
		static Dictionary<string, string> D
		{
			get
			{
				if (prefs != null && loaded == path) return prefs;
				prefs = new(); loaded = path;
				if (File.Exists(path))
					foreach (var l in File.ReadAllLines(path))
						if (l.IndexOf('\t') is var t && t > 0) prefs[Uri.UnescapeDataString(l[..t])] = Uri.UnescapeDataString(l[(t + 1)..]);
				return prefs;
			}
		}
		static void Write() => File.WriteAllLines(path, D.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		static void Set(string key, string value) { lock (sync) { D[key] = value; Write(); } }
		static string Get(string key, char type) { lock (sync) return D.TryGetValue(key, out var v) && v.Length > 0 && v[0] == type ? v[1..] : null; }
		public static void SetInt(string key, int value) => Set(key, "i" + value.ToString(CultureInfo.InvariantCulture));
		public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static void SetFloat(string key, float value) => Set(key, "f" + value.ToString("R", CultureInfo.InvariantCulture));
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f') is string s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
		public static void SetString(string key, string value) => Set(key, "s" + value);
		public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
		public static bool HasKey(string key) { lock (sync) return D.ContainsKey(key); }
		public static void DeleteAll() { lock (sync) { D.Clear(); Write(); } }
	}

	public sealed class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new();
		public void AddField(string fieldName, string value) => fields.Add(new(fieldName, value));
	}

	// A real HTTP POST (form url-encoded) on a background task; a coroutine yielding it resumes once isDone.
	public class WWW
	{
		static readonly HttpClient http = new(new SocketsHttpHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		public bool isDone => done;
		public string text { get; private set; } = "";
		public string error { get; private set; }
		public WWW(string url, WWWForm form)
		{
			Task.Run(async () =>
			{
				try
				{
					using var r = await http.PostAsync(url, new FormUrlEncodedContent(form.fields));
					text = await r.Content.ReadAsStringAsync();
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error = string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message; }
				done = true;
			});
		}
	}

	public enum FullScreenMovieControlMode { CancelOnInput }
	public enum FullScreenMovieScalingMode { AspectFill }

	public static class Handheld
	{
		public static readonly List<string> movies = new();
		/// <summary>
		/// Plays nothing here: bgColor is ignored, the path is recorded and logged, and true is
		/// returned.
		/// </summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			movies.Add(path);
			Debug.Log("Handheld.PlayFullScreenMovie: " + path + " " + controlMode + " " + scalingMode);
			return true;
		}
	}

	public sealed class HideInInspector : Attribute { }
	public sealed class SerializeField : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	/// <summary>
	/// Takes one type only here, where Unity also has constructors for two and three types.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
	}
}

// Stand-in for the Unity engine's static services: Application, Time, Input, Screen, PlayerPrefs
// (kept in a plain file under persistentDataPath), Debug (printed and raised through
// Application.logMessageReceived), Resources (assets from the Resources folder beside the game),
// WWW (file:// and http(s) through HttpClient), AudioListener and GUI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum KeyCode {
		None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}

	public enum RuntimePlatform { Android, IPhonePlayer }

	public static class Application {
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		static bool quitCancelled;

		/// <summary>Set by the host.</summary>
		public static string bundleIdentifier { get; set; } = "";
		/// <summary>Set by the host.</summary>
		public static string persistentDataPath { get; set; } = "";
		/// <summary>Set by the host.</summary>
		public static RuntimePlatform platform { get; set; }
		public static int loadedLevel { get { return Engine.loadedLevel; } }

		public static void LoadLevel(int index) { Engine.pendingLoad = index; }
		public static void LoadLevel(string name) { Engine.pendingLoad = Engine.scenes.FindIndex(s => s.Key == name); }

		/// <summary>Sends OnApplicationQuit to every behaviour; the game quits unless one of them calls CancelQuit.</summary>
		public static void Quit() {
			if (Engine.HasQuit) return;
			quitCancelled = false;
			Engine.SendTo(Engine.components, "OnApplicationQuit");
			if (quitCancelled) return;
			Engine.HasQuit = true;
			Debug.Log("Application quit");
		}
		public static void CancelQuit() { quitCancelled = true; }
		/// <summary>
		/// Only logs the URL; Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }

		internal static void Log(string message, LogType type) {
			// Listeners get an empty stack trace, where Unity passes the trace of the logging
			// call.
			Console.WriteLine(message);
			if (logMessageReceived != null) logMessageReceived(message, "", type);
		}
	}

	public static class Debug {
		public static void Log(object message) { Application.Log("" + message, LogType.Log); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Application.Log("" + message, LogType.Warning); }
		public static void LogError(object message) { Application.Log("" + message, LogType.Error); }
		/// <summary>Draws in the editor's scene view only, which the stand-in has not.</summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Time {
		public static float time { get; internal set; }
		public static float fixedDeltaTime { get { return 0.02f; } }
		/// <summary>The frame time times timeScale; inside FixedUpdate, the fixed step.</summary>
		public static float deltaTime { get { return Engine.inFixed ? fixedDeltaTime : Engine.FrameTime * timeScale; } }
		public static float timeScale { get; set; } = 1;
	}

	public static class Input {
		public static bool GetKey(KeyCode key) { return Engine.HeldKeys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return GetKey(key) && !Engine.keysLastFrame.Contains(key); }
		/// <summary>
		/// An axis with no value gives 0; Unity throws an ArgumentException for an axis that is not
		/// set up in the input manager.
		/// </summary>
		public static float GetAxis(string name) { float v; Engine.Axes.TryGetValue(name, out v); return v; }
	}

	public static class Screen {
		/// <summary>Set by the host.</summary>
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}

	public static class AudioListener {
		public static float volume = 1;
		public static bool pause;
	}

	public static class PlayerPrefs {
		static Dictionary<string, int> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Values() {
			if (values == null || loadedFrom != FilePath) {
				loadedFrom = FilePath;
				values = File.Exists(FilePath)
					? File.ReadAllLines(FilePath).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
					: new Dictionary<string, int>();
			}
			return values;
		}

		public static int GetInt(string key, int defaultValue = 0) { int v; return Values().TryGetValue(key, out v) ? v : defaultValue; }
		/// <summary>
		/// Rewrites the whole file on every call; Unity keeps changes in memory until
		/// PlayerPrefs.Save or quit.
		/// </summary>
		public static void SetInt(string key, int value) {
			Values()[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllLines(FilePath, values.Select(p => p.Key + "=" + p.Value));
		}
		internal static void Reset() { values = null; }
	}

	public static class Resources {
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>Reads Resources/PATH.asset beside the game: its m_Script line names the class, the other "key: value" lines fill its fields.</summary>
		public static Object Load(string path) {
			Object asset;
			if (loaded.TryGetValue(path, out asset)) return asset;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".asset");
			if (!File.Exists(file)) return null;
			Dictionary<string, string> lines = File.ReadAllLines(file).Where(l => l.Contains(": ") || l.TrimEnd().EndsWith(":"))
				.Select(l => l.Split(new[] { ':' }, 2)).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(lines["m_Script"])).First(t => t != null);
			asset = ScriptableObject.CreateInstance(type);
			asset.name = path;
			// Only string fields are filled, so an int or bool in the asset keeps its default;
			// Unity deserializes every serialized field.
			foreach (var f in type.GetFields().Where(f => f.FieldType == typeof(string) && lines.ContainsKey(f.Name))) f.SetValue(asset, lines[f.Name]);
			loaded[path] = asset;
			return asset;
		}
		/// <summary>Frees the engine's unused native assets; the stand-in holds none.</summary>
		public static void UnloadUnusedAssets() { }
		internal static void Reset() { loaded.Clear(); }
	}

	public class WWW : IDisposable {
		public string url { get; private set; }
		Task<byte[]> request;
		byte[] data;
		string failure;

		public WWW(string url) {
			this.url = url;
			Uri uri = new Uri(url);
			if (uri.IsFile) {
				try {
					data = File.ReadAllBytes(uri.LocalPath);
				} catch (Exception e) {
					failure = e.Message;
				}
			} else {
				request = new HttpClient().GetByteArrayAsync(uri);
			}
		}

		public bool isDone { get { return request == null || request.IsCompleted; } }
		/// <summary>
		/// Jumps from 0 to 1; Unity's progress rises through the download.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
		public string error { get { Finish(); return failure; } }
		public byte[] bytes { get { Finish(); return data ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture {
			get {
				StbImageSharp.ImageInfo? info = StbImageSharp.ImageInfo.FromStream(new MemoryStream(bytes));
				return info == null ? null : new Texture2D(info.Value.Width, info.Value.Height);
			}
		}

		void Finish() {
			if (request == null || !request.IsCompleted) return;
			if (request.IsFaulted) failure = request.Exception.InnerException.Message;
			else data = request.Result;
			request = null;
		}

		public void Dispose() { request = null; data = null; }
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState { public Color textColor; }

	public class GUIStyle {
		public TextAnchor alignment;
		public int fontSize;
		public bool wordWrap;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI {
		/// <summary>The labels drawn this frame, with the colour each was drawn in.</summary>
		public static readonly List<KeyValuePair<string, Color>> drawn = new List<KeyValuePair<string, Color>>();
		/// <summary>
		/// Records the text and colour only; the position and the style's other settings are
		/// ignored, and nothing is drawn as Unity would.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { drawn.Add(new KeyValuePair<string, Color>(text, style.normal.textColor)); }
	}
}

// Plain stand-in of the Unity engine: Application, Debug, PlayerPrefs (in memory), Resources, scenes, WWW (no network), the Java bridge (no other apps), UnityEvent, ads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{

	public static class Application
	{
		/// <summary>
		/// Always true here; Unity reports false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying => true;
		public static string persistentDataPath => Path.Combine(Path.GetTempPath(), "unity-standin");
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			// The URL is only logged and added to the host's list; Unity asks the platform to open
			// it.
			EngineHost.OpenedURLs.Add(url);
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_values = new Dictionary<string, object>();
		public static bool HasKey(string key) => s_values.ContainsKey(key);
		public static void DeleteKey(string key) => s_values.Remove(key);
		public static void DeleteAll() => s_values.Clear();
		public static void Save() { } // Unity writes to disk here; these prefs live in memory for the run.
		public static void SetInt(string key, int value) => s_values[key] = value;
		public static void SetFloat(string key, float value) => s_values[key] = value;
		public static void SetString(string key, string value) => s_values[key] = value;
		public static int GetInt(string key, int defaultValue = 0) => s_values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => s_values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
		public static string GetString(string key, string defaultValue = "") => s_values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	/// <summary>Loads text files under AppContext.BaseDirectory/Resources (as TextAsset, extension dropped) and the objects the host registered.</summary>
	public static class Resources
	{
		static readonly Dictionary<string, TextAsset> s_files = new Dictionary<string, TextAsset>();
		static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void Reset() => s_files.Clear();

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type type)
		{
			if (EngineHost.s_resources.TryGetValue(path, out Object o)) return As(o, type);
			string dir = Path.GetDirectoryName(Path.Combine(Root, path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
			return file == null ? null : As(Text(path, file), type);
		}

		public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
		public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
		public static Object[] LoadAll(string path, Type type)
		{
			string prefix = path.TrimEnd('/') + "/";
			List<Object> found = EngineHost.s_resources.Where(p => p.Key.StartsWith(prefix) || path == "").OrderBy(p => p.Key).Select(p => As(p.Value, type)).ToList();
			string dir = Path.Combine(Root, path);
			if (Directory.Exists(dir))
				foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta")).OrderBy(f => f))
				{
					string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
					found.Add(As(Text(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), f), type));
				}
			return found.Where(o => o != null).ToArray();
		}

		/// <summary>
		/// Nothing is freed here; Unity unloads assets that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

		static Object As(Object o, Type type) => type.IsInstanceOfType(o) ? o : o is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
		static TextAsset Text(string path, string file)
		{
			if (!s_files.TryGetValue(path, out TextAsset t)) s_files[path] = t = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
			return t;
		}
	}

	public static class SystemInfo
	{
		/// <summary>
		/// A fixed name here; Unity reports the name of the device it runs on.
		/// </summary>
		public static string deviceName => "Stand-in Device";
	}

	/// <summary>Every operation of the stand-in is done at once.</summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone => true;
	}

	/// <summary>There is no network: a request finishes at once with an error and no texture.</summary>
	public class WWW : CustomYieldInstruction
	{
		public WWW(string url) { this.url = url; }
		public string url { get; }
		public bool isDone => true;
		public string error => "Cannot resolve destination host (no network in the engine stand-in)";
		public Texture2D texture => null;
		public override bool keepWaiting => false;
	}

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	/// <summary>The Java side of a device with no other apps installed: the activity, its package manager and an empty package list.</summary>
	public class AndroidJavaObject
	{
		readonly string m_class;
		public AndroidJavaObject(string className, params object[] args) { m_class = className; }

		public ReturnType Call<ReturnType>(string methodName, params object[] args) => (ReturnType)Answer(m_class + "." + methodName, args);
		public FieldType Get<FieldType>(string fieldName) => (FieldType)Answer(m_class + "." + fieldName, null);
		public FieldType GetStatic<FieldType>(string fieldName) => (FieldType)Answer(m_class + "." + fieldName, null);
		/// <summary>Unity frees the Java reference here; the stand-in holds none.</summary>
		public void Dispose() { }
		static object Answer(string member, object[] args)
		{
			switch (member)
			{
				case "com.unity3d.player.UnityPlayer.currentActivity": return new AndroidJavaObject("android.app.Activity");
				case "android.app.Activity.getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager");
				case "android.content.pm.PackageManager.getInstalledPackages": return new AndroidJavaObject("java.util.List");
				case "java.util.List.size": return 0;
				case "java.util.List.get": throw new AndroidJavaException($"java.lang.IndexOutOfBoundsException: Index: {args[0]}, Size: 0");
				case "android.content.pm.PackageManager.getPackageInfo":
				case "android.content.pm.PackageManager.getLaunchIntentForPackage":
					throw new AndroidJavaException($"android.content.pm.PackageManager$NameNotFoundException: {args[0]}");
				default: throw new AndroidJavaException("java.lang.NoSuchMethodError: " + member);
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public bool IsValid() => name != null && SceneManager.s_loaded.Contains(name);
		public override string ToString() => name;
	}

	/// <summary>Scenes are names only: no content is loaded. A single load destroys the objects not kept by DontDestroyOnLoad.</summary>
	public static class SceneManager
	{
		internal static readonly List<string> s_loaded = new List<string>();
		static string s_active;
		static SceneManager() { Reset(); }

		internal static void Reset()
		{
			s_loaded.Clear();
			s_loaded.Add(s_active = "Main");
		}

		public static Scene GetActiveScene() => new Scene { name = s_active };
		public static Scene GetSceneByName(string name) => new Scene { name = s_loaded.Contains(name) ? name : null };
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid()) return false;
			s_active = scene.name;
			return true;
		}
		public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			// The load happens within this call and any name is accepted; Unity finishes loading
			// in the next frame and logs an error for a scene that is not in the build.
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in EngineHost.s_objects.ToArray())
					if (go.transform.m_parent == null && !go.m_dontDestroy) Object.Destroy(go);
				s_loaded.Clear();
				s_active = name;
			}
			if (!s_loaded.Contains(name)) s_loaded.Add(name);
		}
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadScene(name, mode);
			return new AsyncOperation();
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> m_calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => m_calls.Add(call);
		public void Invoke() { foreach (UnityAction a in m_calls.ToArray()) a(); }
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	/// <summary>An ads service that is initialized and ready, and reports every ad watched to the end.</summary>
	public static class Advertisement
	{
		public static bool isInitialized => true;
		public static bool IsReady(string placementId = null) => true;
		public static void Show(string placementId = null, ShowOptions options = null) => options?.resultCallback?.Invoke(ShowResult.Finished);
		public static void Show(ShowOptions options) => Show(null, options);
	}
}

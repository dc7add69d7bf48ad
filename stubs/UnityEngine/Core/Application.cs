// Stand-in for Unity's Application and scene loading (not Unity's code).
// Host hooks: Application.RootPath (folder holding HiddenGame.csproj; found upward from AppContext.BaseDirectory by default),
// Application.persistentDataPath (settable), Application.internetReachability (settable), Application.OpenedUrls,
// Application.QuitRequested, SceneRegistry.Register(name, Action build) for scenes built by code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}

	public static class Application
	{
		static string s_root;
		static string s_persistent;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool QuitRequested { get; private set; }

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		public static void RegisterLogCallback(LogCallback handler)
		{
			logMessageReceived += handler;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback h = logMessageReceived;
			if (h != null)
			{
				h(condition, stackTrace, type);
			}
		}

		public static string RootPath
		{
			get
			{
				if (s_root == null)
				{
					DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
					while (d != null && !File.Exists(Path.Combine(d.FullName, "HiddenGame.csproj")))
					{
						d = d.Parent;
					}
					s_root = d != null ? d.FullName : Directory.GetCurrentDirectory();
				}
				return s_root;
			}
			set { s_root = value; }
		}

		/// <summary>
		/// Settable here and Android by default, unlike Unity, where platform is read-only.
		/// isEditor, isPlaying and isMobilePlatform return fixed values.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get; set; } = "1.0.0";
		public static string bundleIdentifier { get; set; } = "com.alsanor.hiddengame";
		public static string identifier { get { return bundleIdentifier; } }
		public static string productName { get; set; } = "HiddenGame";
		public static string companyName { get; set; } = "Alsanor";
		public static string unityVersion { get { return "5.6.0f1"; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		public static string dataPath
		{
			get { return Path.Combine(RootPath, "src"); }
		}

		public static string streamingAssetsPath
		{
			get { return Path.Combine(RootPath, "src", "StreamingAssets"); }
		}

		public static string persistentDataPath
		{
			get
			{
				if (s_persistent == null)
				{
					s_persistent = Path.Combine(Path.GetTempPath(), "HiddenGame-persistent");
				}
				Directory.CreateDirectory(s_persistent);
				return s_persistent;
			}
			set { s_persistent = value; }
		}

		public static string temporaryCachePath
		{
			get
			{
				string p = Path.Combine(persistentDataPath, "..", Path.GetFileName(persistentDataPath.TrimEnd('/', '\\')) + "-cache");
				p = Path.GetFullPath(p);
				Directory.CreateDirectory(p);
				return p;
			}
		}

		public static void OpenURL(string url)
		{
			// The URL is only recorded in OpenedUrls and logged; nothing is opened, unlike in
			// Unity.
			OpenedUrls.Add(url);
			Debug.Log("OpenURL " + url);
		}

		public static void Quit()
		{
			if (QuitRequested)
			{
				return;
			}
			QuitRequested = true;
			PlayerLoop.Quit();
		}

		public static string loadedLevelName
		{
			get { return SceneRegistry.LoadedLevelName; }
		}

		public static void LoadLevel(string name)
		{
			SceneRegistry.LoadNow(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			SceneRegistry.LoadNow(name, true);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return SceneRegistry.LoadAsync(name, false);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			return SceneRegistry.LoadAsync(name, true);
		}
	}

	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public class AsyncOperation : YieldInstruction
	{
		protected int _framesLeft = 1;
		bool _done;

		public bool isDone
		{
			get { return _done; }
		}

		public virtual float progress { get; protected set; }
		public int priority { get; set; }
		public virtual bool allowSceneActivation { get; set; } = true;
		public event Action<AsyncOperation> completed;

		internal void Begin()
		{
			PlayerLoop.Track(this);
		}

		internal virtual bool Tick()
		{
			// Progress is a fixed 0.5 until the frame count runs out, rather than a measure of
			// loading work as in Unity.
			if (--_framesLeft > 0)
			{
				progress = 0.5f;
				return false;
			}
			Complete();
			return true;
		}

		protected internal void Complete()
		{
			if (_done)
			{
				return;
			}
			OnComplete();
			_done = true;
			progress = 1f;
			Action<AsyncOperation> c = completed;
			if (c != null)
			{
				c(this);
			}
		}

		protected virtual void OnComplete()
		{
		}
	}

	public static class SceneRegistry
	{
		static readonly Dictionary<string, Action> s_builders = new Dictionary<string, Action>();

		public static string LoadedLevelName { get; private set; } = "";
		public static readonly List<string> LoadedScenes = new List<string>();

		public static void Register(string name, Action build)
		{
			s_builders[name] = build;
		}

		public static bool IsRegistered(string name)
		{
			return s_builders.ContainsKey(name);
		}

		internal static void LoadNow(string name, bool additive)
		{
			Action build = Find(name);
			if (build == null)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: it is neither registered nor in a loaded AssetBundle");
				return;
			}
			// The old roots are destroyed and the new scene is built during this call, whereas
			// Unity's LoadLevel finishes loading in the next frame.
			if (!additive)
			{
				foreach (GameObject root in GameObject.Roots())
				{
					if (!root._dontDestroyOnLoad)
					{
						PlayerLoop.DestroyNow(root);
					}
				}
				LoadedScenes.Clear();
				LoadedLevelName = name;
				Time.timeSinceLevelLoad = 0f;
			}
			LoadedScenes.Add(name);
			build();
		}

		static Action Find(string name)
		{
			Action build;
			if (s_builders.TryGetValue(name, out build))
			{
				return build;
			}
			return AssetBundle.FindSceneBuilder(name);
		}

		internal static AsyncOperation LoadAsync(string name, bool additive)
		{
			SceneLoadOperation op = new SceneLoadOperation(name, additive);
			if (Find(name) == null)
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded: it is neither registered nor in a loaded AssetBundle");
				op.Complete();
				return op;
			}
			op.Begin();
			return op;
		}

		class SceneLoadOperation : AsyncOperation
		{
			readonly string _name;
			readonly bool _additive;

			public SceneLoadOperation(string name, bool additive)
			{
				_name = name;
				_additive = additive;
				_framesLeft = 2;
			}

			internal override bool Tick()
			{
				if (--_framesLeft > 0)
				{
					progress = 0.5f;
					return false;
				}
				progress = 0.9f;
				if (!allowSceneActivation)
				{
					return false;
				}
				Complete();
				return true;
			}

			protected override void OnComplete()
			{
				LoadNow(_name, _additive);
			}
		}
	}
}

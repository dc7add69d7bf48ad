// Stand-in for Unity's Resources and PlayerPrefs (not Unity's code). Resources reads files under <root>/src/Resources:
// .json/.txt/.bytes/... give TextAssets, images give blank Sprites/Texture2Ds of the image's size, any other requested
// type gets a blank asset when a file of that name exists; a GameObject is a prefab built from a JSON object tree
// (the AssetBundle scene-object format) or a blank GameObject. PlayerPrefs persist to <persistentDataPath>/playerprefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] TextExts = { ".json", ".txt", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".yml", ".sbsmeta", "" };
		static readonly string[] ImageExts = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif", ".bmp" };
		static readonly string[] AudioExts = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };

		static string Root
		{
			get { return Path.Combine(Application.dataPath, "Resources"); }
		}

		static IEnumerable<string> Candidates(string path)
		{
			string full = Path.Combine(Root, path.Replace('\\', '/').TrimStart('/'));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
			{
				yield break;
			}
			string name = Path.GetFileName(full);
			List<string> files = Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)).ToList();
			foreach (string f in files)
			{
				if (StripExt(Path.GetFileName(f)) == name || Path.GetFileName(f) == name)
				{
					yield return f;
				}
			}
			foreach (string f in files)
			{
				if (string.Equals(StripExt(Path.GetFileName(f)), name, StringComparison.OrdinalIgnoreCase) && StripExt(Path.GetFileName(f)) != name)
				{
					yield return f;
				}
			}
		}

		static string StripExt(string fileName)
		{
			string ext = Path.GetExtension(fileName);
			return ext.Length > 0 ? fileName.Substring(0, fileName.Length - ext.Length) : fileName;
		}

		static bool Fits(string file, Type type)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (type == typeof(TextAsset))
			{
				return TextExts.Contains(ext);
			}
			if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type))
			{
				return ImageExts.Contains(ext);
			}
			if (type == typeof(AudioClip))
			{
				return AudioExts.Contains(ext);
			}
			if (type == typeof(GameObject))
			{
				return ext == ".prefab";
			}
			if (type == typeof(Object))
			{
				return true;
			}
			return !TextExts.Contains(ext) || typeof(ScriptableObject).IsAssignableFrom(type);
		}

		internal static Object FromFile(string file, Type type)
		{
			string key = file + "|" + type.FullName;
			Object cached;
			if (s_cache.TryGetValue(key, out cached) && Object.IsAlive(cached))
			{
				return cached;
			}
			string name = StripExt(Path.GetFileName(file));
			string ext = Path.GetExtension(file).ToLowerInvariant();
			Object asset = null;
			if (type == typeof(Object))
			{
				type = TextExts.Contains(ext) ? typeof(TextAsset) : ImageExts.Contains(ext) ? typeof(Sprite) : AudioExts.Contains(ext) ? typeof(AudioClip) : ext == ".prefab" ? typeof(GameObject) : typeof(TextAsset);
			}
			if (type == typeof(TextAsset))
			{
				asset = new TextAsset(File.ReadAllBytes(file), name);
			}
			else if (type == typeof(Sprite) || typeof(Texture).IsAssignableFrom(type))
			{
				int w, h;
				if (!ImageSize.Read(ReadHead(file), out w, out h))
				{
					// When the header gives no size, the blank is 4×4, while Unity loads the real
					// pixels.
					w = h = 4;
				}
				Sprite s = Sprite.Blank(name, w, h);
				asset = type == typeof(Sprite) ? (Object)s : s.texture;
			}
			else if (type == typeof(GameObject))
			{
				asset = SceneData.LoadPrefab(file, name);
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && ext == ".json")
			{
				asset = SceneData.LoadScriptableObject(File.ReadAllText(file), type, name);
			}
			else if (type.IsAssignableFrom(typeof(Sprite)))
			{
				asset = Sprite.Blank(name, 4, 4);
			}
			else
			{
				asset = Assets.Blank(type, name);
			}
			if (asset != null)
			{
				Assets.Register(asset);
				s_cache[key] = asset;
			}
			return asset;
		}

		static byte[] ReadHead(string file)
		{
			using (FileStream fs = File.OpenRead(file))
			{
				byte[] buf = new byte[(int)Math.Min(fs.Length, 65536)];
				int n = fs.Read(buf, 0, buf.Length);
				return buf;
			}
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				return null;
			}
			string file = Candidates(path).FirstOrDefault(f => Fits(f, systemTypeInstance)) ?? Candidates(path).FirstOrDefault();
			return file == null ? null : FromFile(file, systemTypeInstance);
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object[] LoadAll(string path)
		{
			return LoadAll(path, typeof(Object));
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Root, (path ?? "").Replace('\\', '/').Trim('/'));
			List<Object> result = new List<Object>();
			if (Directory.Exists(dir))
			{
				foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					if (!f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) && Fits(f, systemTypeInstance))
					{
						Object o = FromFile(f, systemTypeInstance);
						if (o != null)
						{
							result.Add(o);
						}
					}
				}
			}
			else
			{
				Object single = Load(path, systemTypeInstance);
				if (single != null)
				{
					result.Add(single);
				}
			}
			return result.ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			return LoadAll(path, typeof(T)).OfType<T>().ToArray();
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return LoadAsync(path, typeof(T));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			ResourceRequest r = new ResourceRequest(() => Load(path, type));
			r.Begin();
			return r;
		}

		/// <summary>
		/// This completes without unloading anything, unlike Unity.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.Begin();
			return op;
		}

		/// <summary>
		/// This is empty, while Unity frees the asset.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		readonly Func<Object> _load;
		Object _asset;

		internal ResourceRequest(Func<Object> load)
		{
			_load = load;
		}

		protected override void OnComplete()
		{
			_asset = _load();
		}

		public Object asset
		{
			get { return _asset; }
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_values;
		static string s_loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
		}

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				string path = FilePath;
				if (s_values == null || s_loadedFrom != path)
				{
					s_loadedFrom = path;
					s_values = new Dictionary<string, JsonElement>();
					if (File.Exists(path))
					{
						try
						{
							s_values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path)) ?? s_values;
						}
						catch (JsonException)
						{
						}
					}
				}
				return s_values;
			}
		}

		static void Put(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			// Every Set writes the file at once, while Unity keeps changes in memory until Save or
			// quit.
			Save();
		}

		public static void SetString(string key, string value) { Put(key, value ?? ""); }
		public static void SetInt(string key, int value) { Put(key, value); }
		public static void SetFloat(string key, float value) { Put(key, value); }

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) ? (e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText()) : defaultValue;
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			JsonElement e;
			int v;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out v) ? v : defaultValue;
		}

		public static float GetFloat(string key)
		{
			return GetFloat(key, 0f);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			JsonElement e;
			return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
			{
				// The file is rewritten at once here, while Unity waits for Save or quit.
				Save();
			}
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}
}

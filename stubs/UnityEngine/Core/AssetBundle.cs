// Stand-in for Unity's AssetBundle (not Unity's code). A stand-in bundle file is a UTF-8 JSON document:
// {
//   "name": "oberon_part1",                                   optional; a bundle of that name can be loaded once at a time
//   "assets": [
//     { "name": "bg_forest", "type": "Sprite", "width": 2048, "height": 1536 },          blank sprite (also "Texture2D")
//     { "name": "brush", "type": "Texture2D", "width": 32, "height": 32, "color": [1, 1, 1, 1] }   filled with a colour (r, g, b[, a])
//     { "name": "intro", "type": "TextAsset", "text": "..." },
//     { "name": "clip", "type": "AnimationClip", "fields": { "length": 1.5 } },
//     { "name": "data", "type": "Full.Type.Name, Assembly-CSharp", "fields": { ... } },     ScriptableObject-like asset
//     { "name": "Piece", "type": "GameObject", "object": NODE }                              prefab
//   ],
//   "scenes": [ { "name": "ho_scene_1", "path": "Assets/Scenes/ho_scene_1.unity", "objects": [ NODE, ... ] } ]
// }
// NODE: { "name": "HO_SCENE_ROOT", "active": true, "tag": "Untagged", "layer": 0, "position": [x,y,z],
//         "rotation": [x,y,z] (euler), "scale": [x,y,z], "components": [ { "type": "...", "enabled": true,
//         "fields": { ... } } ], "children": [ NODE, ... ] }
// Field values (fields, or settable properties, by name): numbers, strings, booleans, enums by name or number; vectors,
// colors and rects as number arrays; [Serializable] classes as objects; arrays/lists as arrays. A field of a GameObject or
// component type takes "@Root/Child/Name" (a path from a root of the same scene or prefab); an asset type takes the name
// of an asset of this bundle (a Sprite name not in the bundle gives a blank sprite of that name). Fields left null are
// filled with blank placeholders as for AddComponent. Types are looked up by name across loaded assemblies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();
		readonly JsonElement _root;
		readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
		readonly List<KeyValuePair<string, JsonElement>> _assetDefs = new List<KeyValuePair<string, JsonElement>>();
		internal string SourceUrl;

		AssetBundle(JsonElement root)
		{
			_root = root;
			name = root.TryGetProperty("name", out JsonElement n) ? n.GetString() : "";
			if (root.TryGetProperty("assets", out JsonElement assets))
			{
				foreach (JsonElement a in assets.EnumerateArray())
				{
					_assetDefs.Add(new KeyValuePair<string, JsonElement>(a.GetProperty("name").GetString(), a));
				}
			}
		}

		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			JsonElement root;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(binary, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
				{
					root = doc.RootElement.Clone();
				}
			}
			catch (JsonException e)
			{
				Debug.LogError("Failed to decompress data for the AssetBundle 'Memory': " + e.Message);
				return null;
			}
			AssetBundle b = new AssetBundle(root);
			if (b.name.Length > 0 && s_loaded.Any(o => o.name == b.name))
			{
				Debug.LogError("The AssetBundle '" + b.name + "' can't be loaded because another AssetBundle with the same files is already loaded.");
				return null;
			}
			s_loaded.Add(b);
			return b;
		}

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path))
			{
				Debug.LogError("Unable to open archive file: " + path);
				return null;
			}
			return LoadFromMemory(File.ReadAllBytes(path));
		}

		public static AssetBundle CreateFromFile(string path)
		{
			return LoadFromFile(path);
		}

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			return LoadFromMemory(binary);
		}

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			return LoadFromMemoryAsync(binary);
		}

		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
		{
			AssetBundleCreateRequest r = new AssetBundleCreateRequest(() => LoadFromMemory(binary));
			r.Begin();
			return r;
		}

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest r = new AssetBundleCreateRequest(() => LoadFromFile(path));
			r.Begin();
			return r;
		}

		static bool NameMatches(string assetName, string query)
		{
			if (query == null)
			{
				return false;
			}
			if (string.Equals(assetName, query, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			string shortQuery = Path.GetFileNameWithoutExtension(query);
			return string.Equals(Path.GetFileNameWithoutExtension(assetName), shortQuery, StringComparison.OrdinalIgnoreCase);
		}

		Object Materialize(string assetName, JsonElement def, Type wanted)
		{
			// The requested type is part of the cache key. Loading one asset first as Object and
			// then as Sprite therefore builds two separate objects here, where Unity returns the
			// same instance.
			string key = assetName + "|" + (wanted == null ? "" : wanted.FullName);
			Object o;
			if (_assets.TryGetValue(key, out o) && IsAlive(o))
			{
				return o;
			}
			string typeName = def.TryGetProperty("type", out JsonElement t) ? t.GetString() : "TextAsset";
			Type type = TypeResolver.Find(typeName);
			if (type == null)
			{
				Debug.LogError("AssetBundle " + name + ": unknown type " + typeName);
				return null;
			}
			if (wanted != null && wanted != typeof(Object) && !wanted.IsAssignableFrom(type))
			{
				if (type == typeof(Sprite) && typeof(Texture).IsAssignableFrom(wanted))
				{
					return ((Sprite)Materialize(assetName, def, typeof(Sprite))).texture;
				}
				return null;
			}
			if (type == typeof(TextAsset))
			{
				string text = def.TryGetProperty("text", out JsonElement tx) ? tx.GetString() : "";
				o = new TextAsset(Encoding.UTF8.GetBytes(text), assetName);
			}
			else if (type == typeof(Sprite) || type == typeof(Texture2D))
			{
				int w = def.TryGetProperty("width", out JsonElement we) ? we.GetInt32() : 4;
				int h = def.TryGetProperty("height", out JsonElement he) ? he.GetInt32() : 4;
				Sprite s = Sprite.Blank(assetName, w, h);
				if (def.TryGetProperty("color", out JsonElement ce))
				{
					float[] c = ce.EnumerateArray().Select(e => e.GetSingle()).ToArray();
					s.texture.SetPixels(Enumerable.Repeat(new Color(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f), w * h).ToArray());
				}
				o = type == typeof(Sprite) ? (Object)s : s.texture;
			}
			else if (type == typeof(GameObject))
			{
				o = SceneData.BuildPrefab(def.GetProperty("object"), this);
			}
			else
			{
				o = SceneData.CreateAsset(type, assetName, def.TryGetProperty("fields", out JsonElement f) ? f : default(JsonElement), this);
			}
			o.name = assetName;
			Assets.Register(o);
			_assets[key] = o;
			return o;
		}

		internal Object FindAsset(string assetName, Type type)
		{
			// The exact name first: "a.b.blocker" matches "a.b.background" too once both lose their "extension".
			foreach (KeyValuePair<string, JsonElement> d in _assetDefs.OrderBy(a => !string.Equals(a.Key, assetName, StringComparison.OrdinalIgnoreCase)))
			{
				if (NameMatches(d.Key, assetName))
				{
					Object o = Materialize(d.Key, d.Value, type);
					if (o != null)
					{
						return o;
					}
				}
			}
			return null;
		}

		public bool Contains(string name)
		{
			return _assetDefs.Any(d => NameMatches(d.Key, name));
		}

		public Object mainAsset
		{
			get { return _assetDefs.Count > 0 ? Materialize(_assetDefs[0].Key, _assetDefs[0].Value, null) : null; }
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		public Object LoadAsset(string name, Type type)
		{
			return FindAsset(name, type);
		}

		public T LoadAsset<T>(string name) where T : Object
		{
			return FindAsset(name, typeof(T)) as T;
		}

		public Object Load(string name)
		{
			return LoadAsset(name);
		}

		public Object Load(string name, Type type)
		{
			return LoadAsset(name, type);
		}

		public AssetBundleRequest LoadAssetAsync(string name)
		{
			return LoadAssetAsync(name, typeof(Object));
		}

		public AssetBundleRequest LoadAssetAsync<T>(string name)
		{
			return LoadAssetAsync(name, typeof(T));
		}

		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			AssetBundleRequest r = new AssetBundleRequest(() => new[] { LoadAsset(name, type) });
			r.Begin();
			return r;
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			return LoadAssetAsync(name, type);
		}

		public Object[] LoadAllAssets()
		{
			return LoadAllAssets(typeof(Object));
		}

		public Object[] LoadAllAssets(Type type)
		{
			return _assetDefs.Select(d => Materialize(d.Key, d.Value, type)).Where(o => o != null).ToArray();
		}

		public T[] LoadAllAssets<T>() where T : Object
		{
			return LoadAllAssets(typeof(T)).OfType<T>().ToArray();
		}

		public Object[] LoadAll()
		{
			return LoadAllAssets();
		}

		public Object[] LoadAll(Type type)
		{
			return LoadAllAssets(type);
		}

		public AssetBundleRequest LoadAllAssetsAsync()
		{
			AssetBundleRequest r = new AssetBundleRequest(() => LoadAllAssets());
			r.Begin();
			return r;
		}

		public string[] GetAllAssetNames()
		{
			return _assetDefs.Select(d => d.Key).ToArray();
		}

		IEnumerable<JsonElement> Scenes()
		{
			if (_root.TryGetProperty("scenes", out JsonElement scenes))
			{
				foreach (JsonElement s in scenes.EnumerateArray())
				{
					yield return s;
				}
			}
		}

		static string ScenePath(JsonElement s)
		{
			if (s.TryGetProperty("path", out JsonElement p))
			{
				return p.GetString();
			}
			return "Assets/" + s.GetProperty("name").GetString() + ".unity";
		}

		public string[] GetAllScenePaths()
		{
			return Scenes().Select(ScenePath).ToArray();
		}

		public bool isStreamedSceneAssetBundle
		{
			get { return Scenes().Any(); }
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			// _assetDefs survive Unload, so LoadAsset on an unloaded bundle still builds fresh
			// assets here. Unity can no longer load anything from an unloaded bundle.
			s_loaded.Remove(this);
			if (unloadAllLoadedObjects)
			{
				foreach (Object o in _assets.Values)
				{
					if (o is GameObject go)
					{
						go._destroyed = true;
					}
					else
					{
						PlayerLoop.DestroyNow(o);
					}
				}
			}
			_assets.Clear();
			_destroyed = true;
		}

		public static void UnloadAllAssetBundles(bool unloadAllObjects)
		{
			foreach (AssetBundle b in s_loaded.ToList())
			{
				b.Unload(unloadAllObjects);
			}
		}

		internal static Action FindSceneBuilder(string sceneName)
		{
			foreach (AssetBundle b in s_loaded.ToList())
			{
				foreach (JsonElement s in b.Scenes())
				{
					string n = s.TryGetProperty("name", out JsonElement ne) ? ne.GetString() : "";
					string p = ScenePath(s);
					if (n == sceneName || p == sceneName || Path.GetFileNameWithoutExtension(p) == sceneName)
					{
						JsonElement scene = s;
						AssetBundle bundle = b;
						return () => SceneData.BuildScene(scene.TryGetProperty("objects", out JsonElement objs) ? objs.EnumerateArray().ToList() : new List<JsonElement>(), bundle);
					}
				}
			}
			return null;
		}

		internal static Object FindInAll(string assetName, Type type)
		{
			foreach (AssetBundle b in s_loaded)
			{
				Object o = b.FindAsset(assetName, type);
				if (o != null)
				{
					return o;
				}
			}
			return null;
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		readonly Func<AssetBundle> _load;

		internal AssetBundleCreateRequest(Func<AssetBundle> load)
		{
			_load = load;
		}

		public AssetBundle assetBundle { get; private set; }

		protected override void OnComplete()
		{
			assetBundle = _load();
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		readonly Func<Object[]> _load;

		internal AssetBundleRequest(Func<Object[]> load)
		{
			_load = load;
		}

		public Object[] allAssets { get; private set; } = new Object[0];

		public Object asset
		{
			get { return allAssets.FirstOrDefault(); }
		}

		protected override void OnComplete()
		{
			allAssets = _load().Where(o => o != null).ToArray();
		}
	}

	internal static class SceneData
	{
		sealed class Context
		{
			public readonly List<GameObject> Roots = new List<GameObject>();
			public readonly List<KeyValuePair<object, JsonElement>> Pending = new List<KeyValuePair<object, JsonElement>>();
			public AssetBundle Bundle;
		}

		internal static List<GameObject> BuildScene(List<JsonElement> nodes, AssetBundle bundle)
		{
			Context ctx = new Context { Bundle = bundle };
			PlayerLoop.s_suspend++;
			try
			{
				foreach (JsonElement n in nodes)
				{
					ctx.Roots.Add(Node(n, null, ctx));
				}
				Finish(ctx);
			}
			finally
			{
				PlayerLoop.s_suspend--;
			}
			foreach (GameObject root in ctx.Roots)
			{
				PlayerLoop.ReconcileTree(root);
			}
			return ctx.Roots;
		}

		internal static GameObject BuildPrefab(JsonElement node, AssetBundle bundle)
		{
			Context ctx = new Context { Bundle = bundle };
			PlayerLoop.s_suspend++;
			try
			{
				GameObject root = Node(node, null, ctx);
				ctx.Roots.Add(root);
				Finish(ctx);
				MakeAsset(root);
				return root;
			}
			finally
			{
				PlayerLoop.s_suspend--;
			}
		}

		static void MakeAsset(GameObject root)
		{
			root._asset = true;
			foreach (Transform t in root.transform.SelfAndDescendants())
			{
				t.gameObject.Unregister();
			}
		}

		internal static GameObject LoadPrefab(string file, string name)
		{
			string text = File.ReadAllText(file).Trim();
			if (text.StartsWith("{"))
			{
				using (JsonDocument doc = JsonDocument.Parse(text))
				{
					return BuildPrefab(doc.RootElement.Clone(), null);
				}
			}
			GameObject go;
			PlayerLoop.s_suspend++;
			try
			{
				go = new GameObject(name);
				MakeAsset(go);
			}
			finally
			{
				PlayerLoop.s_suspend--;
			}
			return go;
		}

		internal static ScriptableObject LoadScriptableObject(string json, Type type, string name)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				JsonElement root = doc.RootElement;
				JsonElement fields = root.TryGetProperty("fields", out JsonElement f) ? f : root;
				return (ScriptableObject)CreateAsset(type, name, fields.Clone(), null);
			}
		}

		internal static Object CreateAsset(Type type, string name, JsonElement fields, AssetBundle bundle)
		{
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			Context ctx = new Context { Bundle = bundle };
			if (fields.ValueKind == JsonValueKind.Object)
			{
				ctx.Pending.Add(new KeyValuePair<object, JsonElement>(o, fields));
			}
			Finish(ctx);
			if (o is ScriptableObject)
			{
				Messages.Call(o, "OnEnable", null, false);
			}
			return o;
		}

		static GameObject Node(JsonElement n, Transform parent, Context ctx)
		{
			GameObject go = new GameObject(n.TryGetProperty("name", out JsonElement name) ? name.GetString() : "GameObject");
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			if (n.TryGetProperty("tag", out JsonElement tag))
			{
				go.tag = tag.GetString();
			}
			if (n.TryGetProperty("layer", out JsonElement layer))
			{
				go.layer = layer.GetInt32();
			}
			if (n.TryGetProperty("active", out JsonElement active) && active.ValueKind == JsonValueKind.False)
			{
				go.SetActive(false);
			}
			if (n.TryGetProperty("components", out JsonElement comps))
			{
				foreach (JsonElement c in comps.EnumerateArray())
				{
					string typeName = c.GetProperty("type").GetString();
					Type type = TypeResolver.Find(typeName);
					if (type == null)
					{
						Debug.LogError("Scene object " + go.name + ": unknown component type " + typeName);
						continue;
					}
					Component comp = PlayerLoop.AddComponent(go, type, null, false);
					if (comp == null)
					{
						continue;
					}
					if (c.TryGetProperty("enabled", out JsonElement en) && en.ValueKind == JsonValueKind.False)
					{
						if (comp is Behaviour b)
						{
							b.SetEnabledSilently(false);
						}
						else if (comp is Renderer r)
						{
							r.enabled = false;
						}
					}
					if (c.TryGetProperty("fields", out JsonElement fields))
					{
						ctx.Pending.Add(new KeyValuePair<object, JsonElement>(comp, fields));
					}
					else
					{
						ctx.Pending.Add(new KeyValuePair<object, JsonElement>(comp, default(JsonElement)));
					}
				}
			}
			Transform t = go.transform;
			if (n.TryGetProperty("position", out JsonElement pos))
			{
				t.localPosition = (Vector3)Convert(pos, typeof(Vector3), ctx);
			}
			if (n.TryGetProperty("rotation", out JsonElement rot))
			{
				t.localEulerAngles = (Vector3)Convert(rot, typeof(Vector3), ctx);
			}
			if (n.TryGetProperty("scale", out JsonElement scale))
			{
				t.localScale = (Vector3)Convert(scale, typeof(Vector3), ctx);
			}
			if (n.TryGetProperty("children", out JsonElement children))
			{
				foreach (JsonElement child in children.EnumerateArray())
				{
					Node(child, go.transform, ctx);
				}
			}
			return go;
		}

		static void Finish(Context ctx)
		{
			foreach (KeyValuePair<object, JsonElement> p in ctx.Pending.ToList())
			{
				if (p.Value.ValueKind == JsonValueKind.Object)
				{
					SetMembers(p.Key, p.Value, ctx);
				}
			}
			if (Blanks.Enabled)
			{
				foreach (KeyValuePair<object, JsonElement> p in ctx.Pending)
				{
					Blanks.Fill(p.Key);
				}
			}
		}

		static void SetMembers(object target, JsonElement fields, Context ctx)
		{
			foreach (JsonProperty prop in fields.EnumerateObject())
			{
				if (!SetMember(target, prop.Name, prop.Value, ctx))
				{
					Debug.LogWarning(target.GetType().Name + " has no field or property '" + prop.Name + "'");
				}
			}
		}

		static bool SetMember(object target, string member, JsonElement value, Context ctx)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			// Any field with the given name is set, including private fields without
			// SerializeField, and properties with a setter are tried after that. Unity's
			// serializer fills only public or SerializeField fields and never sets properties.
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, flags) ?? t.GetFields(flags).FirstOrDefault(x => x.GetCustomAttributes<Serialization.FormerlySerializedAsAttribute>().Any(a => a.oldName == member));
				if (f != null)
				{
					f.SetValue(target, Convert(value, f.FieldType, ctx));
					return true;
				}
			}
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				PropertyInfo p = t.GetProperty(member, flags);
				if (p != null && p.GetIndexParameters().Length == 0)
				{
					MethodInfo setter = p.GetSetMethod(true);
					if (setter != null)
					{
						setter.Invoke(target, new[] { Convert(value, p.PropertyType, ctx) });
						return true;
					}
				}
			}
			return false;
		}

		static object Convert(JsonElement v, Type t, Context ctx)
		{
			if (v.ValueKind == JsonValueKind.Null || v.ValueKind == JsonValueKind.Undefined)
			{
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			}
			Type nullable = Nullable.GetUnderlyingType(t);
			if (nullable != null)
			{
				t = nullable;
			}
			if (t == typeof(string))
			{
				return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			}
			if (t == typeof(bool))
			{
				return v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0);
			}
			if (t.IsEnum)
			{
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			}
			if (t.IsPrimitive || t == typeof(decimal))
			{
				double d = v.ValueKind == JsonValueKind.String ? double.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture) : v.GetDouble();
				return System.Convert.ChangeType(d, t, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
			{
				return Reference(v.GetString(), t, ctx);
			}
			if (typeof(Object).IsAssignableFrom(t))
			{
				string assetName = v.GetString();
				Object o = (ctx.Bundle != null ? ctx.Bundle.FindAsset(assetName, t) : null) ?? AssetBundle.FindInAll(assetName, t);
				// An asset name that no loaded bundle holds gives a blank placeholder here,
				// instead of the null, missing reference Unity would leave.
				if (o == null && t.IsAssignableFrom(typeof(Sprite)))
				{
					o = Sprite.Blank(assetName, 4, 4);
				}
				else if (o == null)
				{
					o = Assets.Blank(t, assetName);
				}
				return o;
			}
			Type et = SerializedFields.ElementType(t);
			if (et != null)
			{
				List<JsonElement> items = v.EnumerateArray().ToList();
				IList list = t.IsArray ? (IList)Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++)
				{
					object e = Convert(items[i], et, ctx);
					if (t.IsArray)
					{
						list[i] = e;
					}
					else
					{
						list.Add(e);
					}
				}
				return list;
			}
			if (v.ValueKind == JsonValueKind.Array && t.IsValueType)
			{
				List<JsonElement> items = v.EnumerateArray().ToList();
				ConstructorInfo ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == items.Count && c.GetParameters().All(p => p.ParameterType == typeof(float)));
				if (ctor != null)
				{
					return ctor.Invoke(items.Select(i => (object)i.GetSingle()).ToArray());
				}
			}
			if (v.ValueKind == JsonValueKind.Object)
			{
				object o = SerializedFields.New(t);
				SetMembers(o, v, ctx);
				return o;
			}
			throw new FormatException("Cannot convert " + v.GetRawText() + " to " + t.Name);
		}

		static object Reference(string path, Type t, Context ctx)
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			path = path.TrimStart('@').TrimStart('/');
			string[] parts = path.Split(new[] { '/' }, 2);
			GameObject go = null;
			foreach (GameObject root in ctx.Roots.Concat(GameObject.Roots()))
			{
				if (root.name == parts[0])
				{
					Transform found = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
					if (found != null)
					{
						go = found.gameObject;
						break;
					}
				}
			}
			if (go == null)
			{
				Debug.LogWarning("Scene reference not found: @" + path);
				return null;
			}
			return t == typeof(GameObject) ? (object)go : go.GetComponent(t);
		}
	}
}

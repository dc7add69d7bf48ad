// Stand-in for Unity's asset classes (not Unity's code): blank placeholders with the members the game uses.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	internal static class Assets
	{
		static readonly List<WeakReference<Object>> s_loaded = new List<WeakReference<Object>>();

		internal static T Register<T>(T asset) where T : Object
		{
			s_loaded.Add(new WeakReference<Object>(asset));
			return asset;
		}

		internal static List<Object> Loaded()
		{
			List<Object> list = new List<Object>();
			s_loaded.RemoveAll(w =>
			{
				Object o;
				if (w.TryGetTarget(out o) && Object.IsAlive(o))
				{
					list.Add(o);
					return false;
				}
				return true;
			});
			return list;
		}

		internal static Object Blank(Type type, string name)
		{
			if (type == null || type.IsAbstract || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
			{
				return null;
			}
			Object o = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return Register(o);
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			Assets.Register(so);
			if (Blanks.Enabled)
			{
				Blanks.Fill(so);
			}
			Messages.Call(so, "Awake", null, false);
			Messages.Call(so, "OnEnable", null, false);
			return so;
		}

		public static ScriptableObject CreateInstance(string className)
		{
			return CreateInstance(TypeResolver.Find(className));
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}

	public class TextAsset : Object
	{
		byte[] _bytes = new byte[0];
		string _text;

		public TextAsset()
		{
		}

		public TextAsset(string text)
		{
			_text = text ?? "";
			_bytes = Encoding.UTF8.GetBytes(_text);
		}

		internal TextAsset(byte[] bytes, string name)
		{
			_bytes = bytes;
			this.name = name;
		}

		public string text
		{
			get
			{
				if (_text == null)
				{
					_text = Encoding.UTF8.GetString(_bytes);
					if (_text.Length > 0 && _text[0] == '\uFEFF')
					{
						_text = _text.Substring(1);
					}
				}
				return _text;
			}
		}

		public byte[] bytes
		{
			get { return _bytes; }
		}

		public override string ToString()
		{
			return text;
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34
	}

	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}

	public enum TextureWrapMode
	{
		Repeat,
		Clamp
	}

	public class Texture : Object
	{
		internal int _width = 4;
		internal int _height = 4;

		public virtual int width
		{
			get { return _width; }
			set { _width = value; }
		}

		public virtual int height
		{
			get { return _height; }
			set { _height = value; }
		}

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; }
		public float mipMapBias { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;

		public Texture2D() : this(4, 4)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			_width = Math.Max(1, width);
			_height = Math.Max(1, height);
			this.format = format;
			Assets.Register(this);
		}

		public TextureFormat format { get; private set; }

		Color[] Pixels
		{
			get
			{
				if (_pixels == null || _pixels.Length != _width * _height)
				{
					_pixels = new Color[_width * _height];
				}
				return _pixels;
			}
		}

		public Color GetPixel(int x, int y)
		{
			x = Math.Max(0, Math.Min(_width - 1, x));
			y = Math.Max(0, Math.Min(_height - 1, y));
			return Pixels[y * _width + x];
		}

		/// <summary>
		/// The nearest pixel is returned with no blending between neighbours, unlike Unity, which
		/// filters bilinearly between the four surrounding texels.
		/// </summary>
		public Color GetPixelBilinear(float u, float v)
		{
			return GetPixel((int)(u * (_width - 1) + 0.5f), (int)(v * (_height - 1) + 0.5f));
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < _width && y < _height)
			{
				Pixels[y * _width + x] = color;
			}
		}

		public Color[] GetPixels()
		{
			return (Color[])Pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					result[j * blockWidth + i] = GetPixel(x + i, y + j);
				}
			}
			return result;
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length));
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
				}
			}
		}

		public Color32[] GetPixels32()
		{
			Color[] p = Pixels;
			Color32[] r = new Color32[p.Length];
			for (int i = 0; i < p.Length; i++)
			{
				r[i] = p[i];
			}
			return r;
		}

		public void SetPixels32(Color32[] colors)
		{
			Color[] p = Pixels;
			for (int i = 0; i < p.Length && i < colors.Length; i++)
			{
				p[i] = colors[i];
			}
		}

		/// <summary>
		/// These Apply overloads do nothing in this stub, while Unity uploads pending pixel changes
		/// to the GPU here and can drop the CPU copy when makeNoLongerReadable is set.
		/// </summary>
		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public bool Resize(int width, int height)
		{
			_width = Math.Max(1, width);
			_height = Math.Max(1, height);
			_pixels = null;
			return true;
		}

		/// <summary>
		/// Only the width and height are read from a PNG or JPEG header and the texture is resized
		/// with its pixels cleared. Unity decodes the actual image pixels.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (!ImageSize.Read(data, out w, out h))
			{
				return false;
			}
			Resize(w, h);
			return true;
		}

		/// <summary>
		/// The result is only a short header carrying width and height, with no pixel data, unlike
		/// Unity, which encodes the texture's pixels into a complete PNG file.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			return ImageSize.BlankPng(_width, _height);
		}

		/// <summary>
		/// Each call makes a new 4x4 texture whose pixels keep their default values. In Unity,
		/// whiteTexture is a white texture and blackTexture a black one.
		/// </summary>
		public static Texture2D whiteTexture
		{
			get { return new Texture2D(4, 4); }
		}

		public static Texture2D blackTexture
		{
			get { return new Texture2D(4, 4); }
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			_width = width;
			_height = height;
		}
	}

	public enum SpriteMeshType
	{
		FullRect,
		Tight
	}

	public sealed class Sprite : Object
	{
		Texture2D _texture;
		Rect _rect;
		Vector2 _pivot;
		float _pixelsPerUnit = 100f;

		public Sprite()
		{
			_texture = new Texture2D(4, 4);
			_rect = new Rect(0f, 0f, 4f, 4f);
			_pivot = new Vector2(2f, 2f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return Create(texture, rect, pivot, 100f);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			Sprite s = new Sprite();
			s._texture = texture;
			s._rect = rect;
			s._pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s._pixelsPerUnit = pixelsPerUnit;
			s.name = texture != null ? texture.name : "";
			return Assets.Register(s);
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
		{
			return Create(texture, rect, pivot, pixelsPerUnit);
		}

		internal static Sprite Blank(string name, int width, int height)
		{
			Texture2D tex = new Texture2D(width, height);
			tex.name = name;
			Sprite s = Create(tex, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f));
			s.name = name;
			return s;
		}

		public Texture2D texture
		{
			get { return _texture; }
		}

		public Rect rect
		{
			get { return _rect; }
		}

		public Rect textureRect
		{
			get { return _rect; }
		}

		public Vector2 pivot
		{
			get { return _pivot; }
		}

		public float pixelsPerUnit
		{
			get { return _pixelsPerUnit; }
		}

		public Vector2 textureRectOffset
		{
			get { return Vector2.zero; }
		}

		public Vector4 border
		{
			get { return Vector4.zero; }
		}

		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(_rect.width / _pixelsPerUnit, _rect.height / _pixelsPerUnit, 0f);
				Vector3 center = new Vector3((_rect.width * 0.5f - _pivot.x) / _pixelsPerUnit, (_rect.height * 0.5f - _pivot.y) / _pixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}
	}

	public sealed class AudioClip : Object
	{
		public static float BlankLength = 1f;
		float _length = BlankLength;

		public float length
		{
			get { return _length; }
			internal set { _length = value; }
		}

		public int samples
		{
			get { return (int)(_length * frequency); }
		}

		public int frequency
		{
			get { return 44100; }
		}

		public int channels
		{
			get { return 2; }
		}

		public bool LoadAudioData()
		{
			return true;
		}

		public bool UnloadAudioData()
		{
			return true;
		}
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// A new Shader with the given name is always returned, whereas Unity returns null when no
		/// shader by that name exists.
		/// </summary>
		public static Shader Find(string name)
		{
			return Assets.Register(new Shader { name = name });
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> _props = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			foreach (KeyValuePair<string, object> p in source._props)
			{
				_props[p.Key] = p.Value;
			}
			name = source.name;
		}

		internal Material()
		{
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public int renderQueue { get; set; }

		T Get<T>(string key)
		{
			object v;
			return _props.TryGetValue(key, out v) && v is T ? (T)v : default(T);
		}

		/// <summary>
		/// This is always true here, while Unity reports whether the material's shader actually has
		/// that property.
		/// </summary>
		public bool HasProperty(string name) { return true; }
		public void SetColor(string name, Color value) { _props[name] = value; }
		public Color GetColor(string name) { return _props.ContainsKey(name) ? Get<Color>(name) : Color.white; }
		public void SetFloat(string name, float value) { _props[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInt(string name, int value) { _props[name] = value; }
		public int GetInt(string name) { return Get<int>(name); }
		public void SetTexture(string name, Texture value) { _props[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name); }
		public void SetVector(string name, Vector4 value) { _props[name] = value; }
		public Vector4 GetVector(string name) { return Get<Vector4>(name); }
		public void SetTextureOffset(string name, Vector2 value) { _props[name + "_ST_offset"] = value; }
		public void SetTextureScale(string name, Vector2 value) { _props[name + "_ST_scale"] = value; }
		public void EnableKeyword(string keyword) { _props["kw:" + keyword] = true; }
		public void DisableKeyword(string keyword) { _props.Remove("kw:" + keyword); }
	}

	public sealed class Font : Object
	{
		public Material material { get; set; }
		public bool dynamic { get { return true; } }

		public void RequestCharactersInTexture(string characters)
		{
		}

		public void RequestCharactersInTexture(string characters, int size)
		{
		}

		public void RequestCharactersInTexture(string characters, int size, FontStyle style)
		{
		}
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }

		public void Clear()
		{
			vertices = new Vector3[0];
			triangles = new int[0];
			uv = new Vector2[0];
			colors = new Color[0];
		}

		/// <summary>
		/// The bounds are left unchanged, whereas Unity recomputes them from the mesh's vertices.
		/// </summary>
		public void RecalculateBounds()
		{
		}
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	internal static class ImageSize
	{
		internal static bool Read(byte[] data, out int width, out int height)
		{
			width = height = 0;
			if (data == null || data.Length < 24)
			{
				return false;
			}
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return width > 0 && height > 0;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF)
					{
						i++;
						continue;
					}
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return width > 0 && height > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		internal static byte[] BlankPng(int width, int height)
		{
			byte[] header = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' };
			byte[] result = new byte[33];
			Array.Copy(header, result, header.Length);
			result[16] = (byte)(width >> 24); result[17] = (byte)(width >> 16); result[18] = (byte)(width >> 8); result[19] = (byte)width;
			result[20] = (byte)(height >> 24); result[21] = (byte)(height >> 16); result[22] = (byte)(height >> 8); result[23] = (byte)height;
			result[24] = 8;
			result[25] = 6;
			return result;
		}
	}
}

// Stand-in for Unity's WWW, WWWForm and Caching (not Unity's code). http(s) URLs are fetched with HttpClient;
// file:// URLs and plain absolute paths are read from disk. A WWW is a yield instruction that ends when isDone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };
		static int s_pending;
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _done;
		byte[] _bytes = new byte[0];
		string _error;
		string _text;
		AssetBundle _bundle;
		bool _fromCache;
		Dictionary<string, string> _headers = new Dictionary<string, string>();

		internal static int PendingCount
		{
			get { return s_pending; }
		}

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Interlocked.Increment(ref s_pending);
			Task.Run(() => Fetch(url, postData, headers));
		}

		/// <summary>
		/// Always downloads again in this stub: Caching only records the url and version in memory,
		/// and nothing is stored on or read from disk as in Unity.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW w = new WWW(url);
			w._fromCache = true;
			Caching.Remember(url, version);
			return w;
		}

		/// <summary>
		/// The crc argument is ignored here, while Unity checks a nonzero crc against the bundle.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return LoadFromCacheOrDownload(url, version);
		}

		public string url { get; private set; }
		public ThreadPriority threadPriority { get; set; }

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				string path = LocalPath(url);
				if (path != null)
				{
					if (!File.Exists(path))
					{
						_error = "Couldn't open file " + path;
					}
					else
					{
						_bytes = File.ReadAllBytes(path);
						_headers["CONTENT-LENGTH"] = _bytes.Length.ToString();
					}
					return;
				}
				HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
				string contentType = null;
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							contentType = h.Value;
						}
						else
						{
							req.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					}
				}
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
				}
				using (HttpResponseMessage resp = await s_client.SendAsync(req, _cancel.Token))
				{
					_bytes = await resp.Content.ReadAsByteArrayAsync();
					Dictionary<string, string> hs = new Dictionary<string, string>();
					hs["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers.Concat(resp.Content.Headers))
					{
						hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					}
					_headers = hs;
					if ((int)resp.StatusCode >= 400)
					{
						_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				_error = e is TaskCanceledException ? "Request cancelled or timed out" : e.Message;
			}
			finally
			{
				_done = true;
				Interlocked.Decrement(ref s_pending);
			}
		}

		static string LocalPath(string url)
		{
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string p = url.Substring(7);
				return Uri.UnescapeDataString(p);
			}
			if (url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase))
			{
				return Uri.UnescapeDataString(url.Substring(11).Replace("!/assets", ""));
			}
			if (url.StartsWith("/") || Path.IsPathRooted(url) && !url.Contains("://"))
			{
				return url;
			}
			return null;
		}

		public override bool keepWaiting
		{
			get { return !_done; }
		}

		public bool isDone
		{
			get { return _done; }
		}

		/// <summary>
		/// Stays at 0.5 until the request ends, while Unity reports real progress; uploadProgress
		/// and bytesDownloaded likewise stay at 0 until then.
		/// </summary>
		public float progress
		{
			get { return _done ? 1f : 0.5f; }
		}

		public float uploadProgress
		{
			get { return _done ? 1f : 0f; }
		}

		public int bytesDownloaded
		{
			get { return _done ? _bytes.Length : 0; }
		}

		public string error
		{
			get { return _done ? _error : null; }
		}

		public byte[] bytes
		{
			get { return _done ? _bytes : new byte[0]; }
		}

		public string text
		{
			get
			{
				if (!_done)
				{
					return "";
				}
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

		public Dictionary<string, string> responseHeaders
		{
			get { return _done ? _headers : new Dictionary<string, string>(); }
		}

		public AssetBundle assetBundle
		{
			get
			{
				if (_bundle == null && _done && _error == null)
				{
					_bundle = AssetBundle.LoadFromMemory(_bytes);
					if (_bundle != null && _fromCache)
					{
						_bundle.SourceUrl = url;
					}
				}
				return _bundle;
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(4, 4);
				t.LoadImage(bytes);
				return t;
			}
		}

		/// <summary>
		/// Returns a readable texture, the same as texture, unlike Unity's non-readable one.
		/// </summary>
		public Texture2D textureNonReadable
		{
			get { return texture; }
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImage(bytes);
		}

		public AudioClip GetAudioClip(bool threeD)
		{
			return GetAudioClip(threeD, false);
		}

		/// <summary>
		/// Gives an empty clip named after the url's file name. The downloaded bytes and the flags
		/// are unused, while Unity decodes the audio.
		/// </summary>
		public AudioClip GetAudioClip(bool threeD, bool doStream)
		{
			return Assets.Register(new AudioClip { name = Path.GetFileNameWithoutExtension(url) });
		}

		public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
		{
			return GetAudioClip(threeD, stream);
		}

		public AudioClip audioClip
		{
			get { return GetAudioClip(false, false); }
		}

		public void Dispose()
		{
			if (!_done)
			{
				_cancel.Cancel();
			}
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s ?? "").Replace("%20", "+");
		}

		/// <summary>
		/// The encoding is ignored, and text is always escaped as UTF-8.
		/// </summary>
		public static string EscapeURL(string s, Encoding e)
		{
			return EscapeURL(s);
		}

		public static string UnEscapeURL(string s)
		{
			return Uri.UnescapeDataString((s ?? "").Replace("+", " "));
		}

		public static string UnEscapeURL(string s, Encoding e)
		{
			return UnEscapeURL(s);
		}
	}

	public enum AudioType
	{
		UNKNOWN = 0,
		ACC = 1,
		AIFF = 2,
		MPEG = 13,
		OGGVORBIS = 14,
		WAV = 20
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, byte[]>> _fields = new List<KeyValuePair<string, byte[]>>();
		readonly List<Tuple<string, byte[], string, string>> _files = new List<Tuple<string, byte[], string, string>>();
		readonly string _boundary = "standin" + Guid.NewGuid().ToString("N").Substring(0, 16);

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new KeyValuePair<string, byte[]>(fieldName, Encoding.UTF8.GetBytes(value ?? "")));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public void AddBinaryData(string fieldName, byte[] contents)
		{
			AddBinaryData(fieldName, contents, "file.dat", "application/octet-stream");
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			_files.Add(Tuple.Create(fieldName, contents, fileName, mimeType ?? "application/octet-stream"));
		}

		public Dictionary<string, string> headers
		{
			get
			{
				return new Dictionary<string, string>
				{
					{ "Content-Type", _files.Count > 0 ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded" }
				};
			}
		}

		public byte[] data
		{
			get
			{
				if (_files.Count == 0)
				{
					return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(f.Value)))));
				}
				MemoryStream ms = new MemoryStream();
				Action<string> write = s =>
				{
					byte[] b = Encoding.UTF8.GetBytes(s);
					ms.Write(b, 0, b.Length);
				};
				foreach (KeyValuePair<string, byte[]> f in _fields)
				{
					write("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n");
					ms.Write(f.Value, 0, f.Value.Length);
					write("\r\n");
				}
				foreach (Tuple<string, byte[], string, string> f in _files)
				{
					write("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
					ms.Write(f.Item2, 0, f.Item2.Length);
					write("\r\n");
				}
				write("--" + _boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}

	public static class Caching
	{
		static readonly Dictionary<string, int> s_cached = new Dictionary<string, int>();

		public static int expirationDelay { get; set; } = 150 * 24 * 3600;
		public static long maximumAvailableDiskSpace { get; set; } = long.MaxValue;
		public static bool enabled { get; set; } = true;
		public static bool ready { get { return true; } }

		/// <summary>
		/// Always 0, and ready is always true, because nothing is written to disk; expirationDelay
		/// and maximumAvailableDiskSpace have no effect here.
		/// </summary>
		public static long spaceOccupied
		{
			get { return 0; }
		}

		internal static void Remember(string url, int version)
		{
			lock (s_cached)
			{
				s_cached[url] = version;
			}
		}

		public static bool IsVersionCached(string url, int version)
		{
			lock (s_cached)
			{
				int v;
				return s_cached.TryGetValue(url, out v) && v == version;
			}
		}

		public static bool MarkAsUsed(string url, int version)
		{
			return IsVersionCached(url, version);
		}

		public static bool CleanCache()
		{
			lock (s_cached)
			{
				s_cached.Clear();
			}
			return true;
		}
	}
}

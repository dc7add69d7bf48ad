// Stand-in for the game's servers (not the real servers): the config CDN (ab_config, signed with an RSA key made for
// the stand-in alone), the content CDN (episode manifests built from the files it serves) and the spreadsheet server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace HiddenServer
{
	public partial class Server
	{
		private RSA _configKey;
		private string _configPublicKey;
		private readonly Dictionary<string, Tuple<long, DateTime, string>> _md5Cache = new Dictionary<string, Tuple<long, DateTime, string>>();
		private static readonly Regex VersionedName = new Regex("^(.*)_([0-9a-f]{32})(\\.[^./]*)?$");

		private void LoadConfigKey()
		{
			string pem = Path.Combine(_data, "keys", "config-signing.pem");
			_configKey = RSA.Create();
			if (File.Exists(pem))
			{
				_configKey.ImportFromPem(File.ReadAllText(pem));
			}
			else
			{
				_configKey.KeySize = 2048;
				WriteFile(pem, _configKey.ExportPkcs8PrivateKeyPem());
			}
			_configPublicKey = Convert.ToBase64String(_configKey.ExportSubjectPublicKeyInfo());
			WriteFile(Path.Combine(_data, "keys", "config-public-key.txt"), _configPublicKey + "\n");
		}

		// GET /ab_config/[<bundleVersion>/]<gameId>.json: the file of that name under ab_config/ if there is one,
		// else {"config":{...},"ab_tests":...} built from the bundled configs overlaid by ab_config/configs/*.json. The shipped
		// ab_tests.json puts every device in a group whose CDN fallback host is "localhost", this machine under another name.
		private Answer Config(Req req)
		{
			if (req.Method != "GET" && req.Method != "HEAD")
			{
				return Error(405, "GET only");
			}
			string exact = FindFile(string.Join("/", req.Segments));
			string body = exact != null ? File.ReadAllText(exact) : ComposeConfig();
			if (body == null)
			{
				return Error(404, "no configs");
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			string etag = "\"" + Hash(bytes, 16) + "\"";
			if (req.Header("If-None-Match") == etag)
			{
				return new Answer(304).With("ETag", etag);
			}
			return new Answer(200, body).With("ETag", etag)
				.With("X-SBS-Config-Signature", Convert.ToBase64String(_configKey.SignData(bytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)))
				.With("X-SBS-Config-Signature-Algo", "SHA256withRSA");
		}

		private SortedDictionary<string, string> ConfigTexts()
		{
			SortedDictionary<string, string> texts = new SortedDictionary<string, string>(StringComparer.Ordinal);
			if (Directory.Exists(_configBase))
			{
				foreach (string file in Directory.GetFiles(_configBase, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
				{
					string ext = Path.GetExtension(file).ToLowerInvariant();
					string name = Path.GetFileNameWithoutExtension(file);
					if ((ext == ".json" || ext == ".txt") && !texts.ContainsKey(name))
					{
						texts[name] = File.ReadAllText(file).Trim();
					}
				}
			}
			foreach (KeyValuePair<string, string> overlay in ListFiles("ab_config/configs"))
			{
				texts[Path.GetFileNameWithoutExtension(overlay.Key)] = File.ReadAllText(overlay.Value).Trim();
			}
			return texts;
		}

		private string ComposeConfig()
		{
			SortedDictionary<string, string> texts = ConfigTexts();
			if (texts.Count == 0)
			{
				return null;
			}
			string tests = texts.Where(t => t.Key.Equals("ab_tests", StringComparison.OrdinalIgnoreCase)).Select(t => t.Value).FirstOrDefault();
			IEnumerable<string> configs = texts.Where(t => !t.Key.Equals("ab_tests", StringComparison.OrdinalIgnoreCase))
				.Select(t => JsonSerializer.Serialize(t.Key) + ":" + t.Value);
			return "{\"config\":{" + string.Join(",\n", configs) + "},\n\"ab_tests\":" + (tests ?? "[]") + "}";
		}

		// /_admin/ab_config/<id>: GET the text served for that config, PUT JSON to overlay it (kept in
		// <data>/ab_config/configs/<id>.json), DELETE the overlay.
		private Answer ConfigAdmin(Req req, string name)
		{
			if (name.Length == 0)
			{
				string body = ComposeConfig();
				return body == null ? Error(404, "no configs") : new Answer(200, body);
			}
			if (!SafeRelative(name) || name.Contains('/'))
			{
				return Error(400, "bad config id");
			}
			string overlay = Path.Combine(_data, "ab_config", "configs", name + ".json");
			switch (req.Method)
			{
				case "PUT":
				case "POST":
					if (ParseJson(req.Body) == null)
					{
						return Error(400, "the body must be JSON");
					}
					WriteFile(overlay, req.Body);
					return new Answer(200, req.Body);
				case "DELETE":
					File.Delete(overlay);
					return new Answer(204);
				default:
					string text;
					return ConfigTexts().TryGetValue(name, out text) ? new Answer(200, text) : Error(404, "no config " + name);
			}
		}

		// GET /assets/<env>/Episodes/<episode>/<format>/manifest.json: a manifest.json kept in cdn/Episodes/<episode>/<format>/
		// as it is, else one entry per file below that folder, with its size and a URL naming its MD5.
		private Answer Manifest(Req req)
		{
			string[] s = req.Segments;
			if (s.Length != 6 || s[2] != "Episodes" || s[5] != "manifest.json")
			{
				return Error(404, "not a manifest path");
			}
			string dir = "cdn/Episodes/" + s[3] + "/" + s[4];
			string kept = FindFile(dir + "/manifest.json");
			if (kept != null)
			{
				return new Answer(200, File.ReadAllText(kept));
			}
			JsonObject manifest = new JsonObject();
			foreach (KeyValuePair<string, string> file in ListFiles(dir).Where(f => f.Key != "manifest.json"))
			{
				string key = "Episodes/" + s[3] + "/" + s[4] + "/" + file.Key;
				string name = Path.GetFileNameWithoutExtension(key) + "_" + FileMd5(file.Value) + Path.GetExtension(key);
				string versioned = key.Substring(0, key.Length - Path.GetFileName(key).Length) + name;
				manifest[key] = new JsonArray(new JsonObject {
					["fileSize"] = new FileInfo(file.Value).Length,
					["fileVersion"] = 1,
					["url"] = "http://" + req.Header("Host") + "/cdn/" + string.Join("/", versioned.Split('/').Select(Uri.EscapeDataString)),
					["metadata"] = new JsonObject()
				});
			}
			return manifest.Count == 0 ? Error(404, "no content for " + s[3] + "/" + s[4]) : Json(manifest);
		}

		// GET /cdn/<path>: a file below cdn/. A name ending in _<md5> names the file without it, and only while its
		// content still has that MD5.
		private Answer CdnFile(Req req)
		{
			string relative = string.Join("/", req.Segments.Skip(1));
			Match match = VersionedName.Match(Path.GetFileName(relative));
			string file = FindFile("cdn/" + relative);
			if (file == null && match.Success)
			{
				string plain = relative.Substring(0, relative.Length - match.Value.Length) + match.Groups[1].Value + match.Groups[3].Value;
				file = FindFile("cdn/" + plain);
				if (file != null && FileMd5(file) != match.Groups[2].Value)
				{
					return Error(404, "stale: " + plain + " has changed");
				}
			}
			if (file == null)
			{
				return Error(404, "no file " + relative);
			}
			return new Answer(200, null, "application/octet-stream") { Bytes = File.ReadAllBytes(file) };
		}

		private string FileMd5(string path)
		{
			FileInfo info = new FileInfo(path);
			lock (_md5Cache)
			{
				Tuple<long, DateTime, string> cached;
				if (!_md5Cache.TryGetValue(path, out cached) || cached.Item1 != info.Length || cached.Item2 != info.LastWriteTimeUtc)
				{
					cached = Tuple.Create(info.Length, info.LastWriteTimeUtc, Hash(File.ReadAllBytes(path)));
					_md5Cache[path] = cached;
				}
				return cached.Item3;
			}
		}

		private Answer CdnAdmin(Req req, string relative)
		{
			if (!SafeRelative(relative))
			{
				return Error(400, "bad path");
			}
			string path = Path.Combine(_data, "cdn", relative);
			switch (req.Method)
			{
				case "PUT":
				case "POST":
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllBytes(path, req.BodyBytes);
					return Json(new JsonObject { ["path"] = relative, ["size"] = req.BodyBytes.Length, ["md5"] = FileMd5(path) });
				case "DELETE":
					File.Delete(path);
					return new Answer(204);
				default:
					return Json(new JsonArray(ListFiles(Path.Combine("cdn", relative)).Select(f => (JsonNode)new JsonObject {
						["path"] = f.Key, ["size"] = new FileInfo(f.Value).Length, ["md5"] = FileMd5(f.Value) }).ToArray()));
			}
		}

		// GET /worksheet?folder=&spreadsheet=&worksheet=: the CSV file sheets/<folder>/<spreadsheet>/<worksheet>.csv.
		private Answer Worksheet(Req req)
		{
			string file = FindFile(SheetPath(req));
			return file == null ? Error(404, "no worksheet " + SheetPath(req)) : new Answer(200, File.ReadAllText(file), "text/csv; charset=utf-8");
		}

		private static string SheetPath(Req req)
		{
			return "sheets/" + req.Q("folder") + "/" + req.Q("spreadsheet") + "/" + req.Q("worksheet") + ".csv";
		}

		private Answer SheetsAdmin(Req req)
		{
			string relative = SheetPath(req);
			if ((req.Method == "PUT" || req.Method == "DELETE") && (!SafeRelative(relative) || req.Q("spreadsheet") == null || req.Q("worksheet") == null))
			{
				return Error(400, "needs ?folder=&spreadsheet=&worksheet=");
			}
			switch (req.Method)
			{
				case "PUT":
					WriteFile(Path.Combine(_data, relative), req.Body);
					return new Answer(200, req.Body, "text/csv; charset=utf-8");
				case "DELETE":
					File.Delete(Path.Combine(_data, relative));
					return new Answer(204);
				default:
					return Json(new JsonArray(ListFiles("sheets").Keys.Select(k => (JsonNode)k).ToArray()));
			}
		}
	}
}

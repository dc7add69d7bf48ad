// Stand-in for the game's servers (not the real servers): the SBS API as the client in src/Alsanor/Services calls it:
// devices, login, key-value buckets with ETags, payment validation and history,
// social links and Open Graph stories. Signed calls are checked with the per-device password it issued.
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
	public class Device
	{
		public string Id;
		public string Password;
		public string UniqueDeviceId;
		public string GameId;
		public string User;
		public List<string> Users = new List<string>();
		public string Created;
	}

	public class Bucket
	{
		public string Body;
		public string ETag;
		public int Version;
		public string Updated;
	}

	public class Payment
	{
		public string Time;
		public string User;
		public string Store;
		public string Receipt;
		public string Signature;
		public JsonNode Tracking;
		public string OrderId;
		public string Package;
		public string Answer;
	}

	public class SbsState
	{
		public int NextUser = 1000;
		public Dictionary<string, Device> Devices = new Dictionary<string, Device>();
		public Dictionary<string, string> UserCreated = new Dictionary<string, string>();
		public Dictionary<string, Bucket> Buckets = new Dictionary<string, Bucket>();
		public Dictionary<string, string> Links = new Dictionary<string, string>();
		public List<Payment> Payments = new List<Payment>();
		public List<JsonNode> Stories = new List<JsonNode>();
	}

	public partial class Server
	{
		private SbsState _sbs = new SbsState();
		private string _paymentMode = "refuse";
		private static readonly Regex FormatVersion = new Regex("\"format_version\"\\s*:\\s*(\\d+)");

		private string SbsStatePath
		{
			get { return Path.Combine(_data, "state", "sbs.json"); }
		}

		private void LoadSbsState()
		{
			if (File.Exists(SbsStatePath))
			{
				_sbs = JsonSerializer.Deserialize<SbsState>(File.ReadAllText(SbsStatePath), JsonOptions);
			}
		}

		private void SaveSbsState()
		{
			WriteFile(SbsStatePath, JsonSerializer.Serialize(_sbs, JsonOptions));
		}

		private void ResetSbs()
		{
			lock (_gate)
			{
				_sbs = new SbsState();
				_paymentMode = "refuse";
				SaveSbsState();
			}
		}

		private Answer Sbs(Req req)
		{
			string[] s = req.Segments;
			if (req.Method == "POST" && s.Length == 1 && s[0] == "devices")
			{
				return Register(req);
			}
			Answer refused = Verify(req);
			if (refused != null)
			{
				return refused;
			}
			lock (_gate)
			{
				Answer answer = SignedCall(req, s);
				SaveSbsState();
				return answer;
			}
		}

		private Answer SignedCall(Req req, string[] s)
		{
			string user = req.Header("X-SBS-USER-ID");
			if (req.Method == "POST" && s.Length == 1 && s[0] == "login")
			{
				if (user != null && req.Device.Users.Contains(user))
				{
					req.Device.User = user;
				}
				return Json(new JsonObject { ["user_id"] = req.Device.User });
			}
			if (user == null || !req.Device.Users.Contains(user))
			{
				return Error(403, "this device does not play as user " + user);
			}
			req.Device.User = user;
			if (s[0] == "users")
			{
				if (req.Method == "POST" && s.Length == 1)
				{
					string created = NewUser(req.Device);
					return Json(new JsonObject { ["user_id"] = created }, 201);
				}
				if (s.Length == 4 && s[2] == "payments" && req.Method == "POST")
				{
					return s[1] == user ? Validate(req, s[3]) : Error(403, "payments only for the signed-in user");
				}
				if (s.Length == 3 && s[2] == "payments" && req.Method == "GET")
				{
					return PaymentHistory(s[1]);
				}
				return Error(404, "no such users call");
			}
			if (s[0] == "social" && s.Length >= 3)
			{
				if (s[1] == "facebook" && s.Length == 4 && s[3] == "stories" && req.Method == "POST")
				{
					return Story(req, s[2]);
				}
				if (req.Method == "PUT" && s.Length == 3)
				{
					return s[1] == "facebook" ? Facebook(req.Device, s[2]) : Associate(req, s[1], s[2].Split('&')[0]);
				}
				return Error(404, "no such social call");
			}
			if (s.Length == 2 && (req.Method == "GET" || req.Method == "HEAD"))
			{
				return ReadBucket(req, s[0] + "/" + s[1]);
			}
			if (s.Length == 2 && req.Method == "PUT")
			{
				return s[1] == user ? WriteBucket(req, s[0] + "/" + s[1]) : Error(403, "only the signed-in user's buckets can be written");
			}
			return Error(404, "no such SBS call");
		}

		private Answer Register(Req req)
		{
			JsonNode body = ParseJson(req.Body);
			string unique = body == null ? null : (string)body["unique_device_id"];
			lock (_gate)
			{
				Device device = new Device {
					Id = Guid.NewGuid().ToString("N"),
					Password = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant(),
					UniqueDeviceId = unique,
					GameId = req.Header("X-SBS-ID"),
					Created = Now.ToString("o")
				};
				_sbs.Devices[device.Id] = device;
				NewUser(device);
				SaveSbsState();
				return Json(new JsonObject { ["device_id"] = device.Id, ["user_id"] = device.User, ["password"] = device.Password }, 201);
			}
		}

		private string NewUser(Device device)
		{
			string user = (++_sbs.NextUser).ToString();
			_sbs.UserCreated[user] = Now.ToString("o");
			device.Users.Add(user);
			device.User = user;
			return user;
		}

		// Null when the call is signed by a known device with its password; then req.Device is set and the answer will
		// be signed. Otherwise the 401 to send.
		private Answer Verify(Req req)
		{
			string signature = req.Header("X-SBS-SIGNATURE");
			string deviceId = req.Header("X-SBS-DEVICE-ID");
			Device device;
			lock (_gate)
			{
				if (signature == null || deviceId == null || !_sbs.Devices.TryGetValue(deviceId, out device))
				{
					return Error(401, "unsigned call or unknown device");
				}
			}
			string expected = Hmac(device.Password, string.Join("\n", req.Method, req.RawUrl, req.Header("X-SBS-ID") ?? string.Empty,
				deviceId, req.Header("X-SBS-USER-ID") ?? string.Empty, req.Header("X-SBS-DATE") ?? string.Empty, req.Body));
			if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(signature.ToLowerInvariant())))
			{
				return Error(401, "bad signature");
			}
			req.Device = device;
			req.Signature = signature;
			return null;
		}

		private Answer ReadBucket(Req req, string key)
		{
			Bucket bucket;
			if (!_sbs.Buckets.TryGetValue(key, out bucket))
			{
				return Error(404, "no bucket " + key);
			}
			if (req.Header("If-None-Match") == bucket.ETag)
			{
				return new Answer(304).With("ETag", bucket.ETag);
			}
			return new Answer(200, bucket.Body).With("ETag", bucket.ETag);
		}

		// A bucket that exists is only replaced by a write naming its ETag (If-Match); without one 428, with another
		// 412, and a write of an older format_version than stored 409; each answers the stored bucket and its ETag.
		private Answer WriteBucket(Req req, string key)
		{
			if (string.IsNullOrWhiteSpace(req.Body))
			{
				return Error(400, "empty bucket");
			}
			Bucket bucket;
			string ifMatch = req.Header("If-Match");
			if (_sbs.Buckets.TryGetValue(key, out bucket))
			{
				if (ifMatch == null)
				{
					return new Answer(428, bucket.Body).With("ETag", bucket.ETag);
				}
				if (ifMatch != "*" && ifMatch != bucket.ETag)
				{
					return new Answer(412, bucket.Body).With("ETag", bucket.ETag);
				}
				if (Format(req.Body) < Format(bucket.Body))
				{
					return new Answer(409, bucket.Body).With("ETag", bucket.ETag);
				}
			}
			bool created = bucket == null;
			bucket = StoreBucket(key, req.Body);
			return new Answer(created ? 201 : 200).With("ETag", bucket.ETag);
		}

		private Bucket StoreBucket(string key, string body)
		{
			Bucket old;
			int version = _sbs.Buckets.TryGetValue(key, out old) ? old.Version + 1 : 1;
			Bucket bucket = new Bucket { Body = body, Version = version, Updated = Now.ToString("o") };
			bucket.ETag = "\"" + version + "-" + Hash(Encoding.UTF8.GetBytes(body), 12) + "\"";
			_sbs.Buckets[key] = bucket;
			return bucket;
		}

		private static int Format(string body)
		{
			Match match = FormatVersion.Match(body ?? string.Empty);
			return match.Success ? int.Parse(match.Groups[1].Value) : -1;
		}

		private Answer Validate(Req req, string store)
		{
			JsonNode order = ParseJson(req.Body);
			if (order == null || order["receipt"] == null)
			{
				return Json(new JsonObject { ["valid"] = false, ["reason"] = "no receipt" }, 400);
			}
			Payment payment = new Payment {
				Time = Now.ToString("o"), User = req.Device.User, Store = store,
				Receipt = (string)order["receipt"], Signature = (string)order["signature"], Tracking = order["tracking"]?.DeepClone()
			};
			JsonNode purchase = ParseJson(payment.Receipt) ?? ParseJson(FromBase64(payment.Receipt));
			payment.OrderId = (string)purchase?["orderId"] ?? Hash(Encoding.UTF8.GetBytes(payment.Receipt));
			payment.Package = (string)purchase?["productId"] ?? (string)payment.Tracking?["item"];
			_sbs.Payments.Add(payment);

			if (_paymentMode == "error")
			{
				payment.Answer = "error";
				return Error(500, "payment validation failed on the server (stand-in set to error)");
			}
			bool usedByOther = _sbs.Payments.Any(p => p.Answer == "valid" && p.OrderId == payment.OrderId && p.User != payment.User);
			if (_paymentMode == "accept" && !usedByOther)
			{
				payment.Answer = "valid";
				return Json(new JsonObject { ["valid"] = true, ["order_id"] = payment.OrderId });
			}
			payment.Answer = "refused";
			return Json(new JsonObject { ["valid"] = false, ["reason"] = usedByOther ? "receipt already used by another user" : "refused (the stand-in refuses unless a test accepts)" }, 422);
		}

		private Answer PaymentHistory(string user)
		{
			JsonObject payments = new JsonObject { ["ios"] = new JsonArray(), ["google"] = new JsonArray(), ["facebook"] = new JsonArray() };
			foreach (Payment p in _sbs.Payments.Where(p => p.User == user && p.Answer == "valid"))
			{
				if (payments[p.Store] == null)
				{
					payments[p.Store] = new JsonArray();
				}
				payments[p.Store].AsArray().Add(new JsonObject { ["id"] = p.OrderId, ["date"] = p.Time, ["package"] = p.Package });
			}
			return Json(new JsonObject { ["payments"] = payments });
		}

		// A Facebook id free or already the user's is linked (200); one linked to another user answers 412 with that
		// user, which this device may then play as; a user linked to another Facebook id gets 409.
		private Answer Facebook(Device device, string facebookId)
		{
			string owner;
			string key = "facebook/" + facebookId;
			if (_sbs.Links.TryGetValue(key, out owner) && owner != device.User)
			{
				Allow(device, owner);
				device.User = owner;
				return Json(new JsonObject { ["user_ids"] = new JsonArray(owner) }, 412);
			}
			if (owner == null && LinkedOn("facebook", device.User) != null)
			{
				return Error(409, "user " + device.User + " is linked to another Facebook id");
			}
			_sbs.Links[key] = device.User;
			return Json(new JsonObject { ["user_id"] = device.User });
		}

		private Answer Associate(Req req, string platform, string playerId)
		{
			Device device = req.Device;
			string owner;
			string key = platform + "/" + playerId;
			if (_sbs.Links.TryGetValue(key, out owner))
			{
				if (owner == device.User)
				{
					return Json(new JsonObject { ["user_id"] = owner });
				}
				Allow(device, owner);
				return Json(new JsonObject { ["user_id"] = owner, ["current_user_fresh"] = IsFresh(device.User) }, 409);
			}
			if (LinkedOn(platform, device.User) != null)
			{
				return Error(412, "user " + device.User + " is linked to another " + platform + " id");
			}
			_sbs.Links[key] = device.User;
			return Json(new JsonObject { ["user_id"] = device.User }, 201);
		}

		private string LinkedOn(string platform, string user)
		{
			return _sbs.Links.Where(l => l.Key.StartsWith(platform + "/") && l.Value == user).Select(l => l.Key).FirstOrDefault();
		}

		private bool IsFresh(string user)
		{
			return !_sbs.Buckets.Keys.Any(k => k.EndsWith("/" + user));
		}

		private static void Allow(Device device, string user)
		{
			if (!device.Users.Contains(user))
			{
				device.Users.Add(user);
			}
		}

		private Answer Story(Req req, string facebookId)
		{
			JsonNode body = ParseJson(req.Body);
			if (body == null || (string)body["story_id"] == null)
			{
				return Error(400, "story_id missing");
			}
			_sbs.Stories.Add(new JsonObject { ["time"] = Now.ToString("o"), ["user"] = req.Device.User, ["facebook_id"] = facebookId,
				["story_id"] = body["story_id"].DeepClone(), ["variables"] = body["variables"]?.DeepClone() });
			return new Answer(202, "{}");
		}

		private Answer SbsAdmin(Req req)
		{
			lock (_gate)
			{
				JsonObject users = new JsonObject();
				foreach (KeyValuePair<string, string> user in _sbs.UserCreated)
				{
					users[user.Key] = new JsonObject {
						["created"] = user.Value,
						["buckets"] = new JsonArray(_sbs.Buckets.Keys.Where(k => k.EndsWith("/" + user.Key)).Select(k => (JsonNode)k.Split('/')[0]).ToArray()),
						["links"] = new JsonArray(_sbs.Links.Where(l => l.Value == user.Key).Select(l => (JsonNode)l.Key).ToArray())
					};
				}
				JsonObject devices = new JsonObject();
				foreach (Device d in _sbs.Devices.Values)
				{
					devices[d.Id] = new JsonObject { ["unique_device_id"] = d.UniqueDeviceId, ["game_id"] = d.GameId, ["user"] = d.User,
						["users"] = new JsonArray(d.Users.Select(u => (JsonNode)u).ToArray()), ["created"] = d.Created };
				}
				return Json(new JsonObject { ["devices"] = devices, ["users"] = users,
					["stories"] = new JsonArray(_sbs.Stories.Select(x => x.DeepClone()).ToArray()) });
			}
		}

		// /_admin/kv/<bucket>/<user>: GET the stored body, PUT a body (a bare JSON value is wrapped in the envelope with
		// ?format_version=N, default 1) as a new version with a new ETag, DELETE it.
		private Answer KvAdmin(Req req)
		{
			lock (_gate)
			{
				if (req.Segments.Length != 4)
				{
					JsonObject all = new JsonObject();
					foreach (KeyValuePair<string, Bucket> b in _sbs.Buckets)
					{
						all[b.Key] = new JsonObject { ["etag"] = b.Value.ETag, ["version"] = b.Value.Version, ["updated"] = b.Value.Updated, ["body"] = b.Value.Body };
					}
					return Json(all);
				}
				string key = req.Segments[2] + "/" + req.Segments[3];
				Bucket bucket;
				switch (req.Method)
				{
					case "PUT":
					case "POST":
						if (ParseJson(req.Body) == null)
						{
							return Error(400, "the body must be JSON");
						}
						string body = Format(req.Body) >= 0 && req.Body.Contains("\"data\"") ? req.Body
							: "{\n    \"format_version\":" + (req.Q("format_version") ?? "1") + ",\n    \"data\":" + JsonNode.Parse(req.Body).ToJsonString() + "\n}";
						bucket = StoreBucket(key, body);
						SaveSbsState();
						return new Answer(200, bucket.Body).With("ETag", bucket.ETag);
					case "DELETE":
						_sbs.Buckets.Remove(key);
						SaveSbsState();
						return new Answer(204);
					default:
						return _sbs.Buckets.TryGetValue(key, out bucket) ? new Answer(200, bucket.Body).With("ETag", bucket.ETag) : Error(404, "no bucket " + key);
				}
			}
		}

		private Answer PaymentsAdmin()
		{
			lock (_gate)
			{
				return Json(new JsonObject { ["mode"] = _paymentMode, ["payments"] = JsonSerializer.SerializeToNode(_sbs.Payments, JsonOptions) });
			}
		}

		private Answer PaymentMode(Req req, string mode)
		{
			if (req.Method != "POST" || (mode != "accept" && mode != "refuse" && mode != "error"))
			{
				return Error(400, "POST /_test/payments/accept|refuse|error");
			}
			lock (_gate)
			{
				_paymentMode = mode;
			}
			return Json(new JsonObject { ["mode"] = mode });
		}

		public static JsonNode ParseJson(string text)
		{
			if (string.IsNullOrWhiteSpace(text))
			{
				return null;
			}
			try
			{
				return JsonNode.Parse(text, null, LenientJson);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static string FromBase64(string text)
		{
			try
			{
				return Encoding.UTF8.GetString(Convert.FromBase64String(text));
			}
			catch (FormatException)
			{
				return null;
			}
		}
	}
}

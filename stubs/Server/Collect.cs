// Stand-in for the game's servers (not the real servers): the tracking server (GET /w/<callId>?...) and the
// error-analytics server (POST /ea/<envId>/reports), as in /work/tools/TRACK-PROTOCOL.md. Everything received is kept
// in memory and in <data>/state/tracking.jsonl and errors.jsonl, and read back under /_admin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace HiddenServer
{
	public partial class Server
	{
		private readonly Dictionary<string, List<JsonObject>> _collected = new Dictionary<string, List<JsonObject>> {
			{ "tracking", new List<JsonObject>() }, { "errors", new List<JsonObject>() } };
		private readonly HashSet<string> _trackedUrls = new HashSet<string>();

		private string CollectedPath(string kind)
		{
			return Path.Combine(_data, "state", kind + ".jsonl");
		}

		private void LoadCollected()
		{
			foreach (string kind in _collected.Keys)
			{
				if (File.Exists(CollectedPath(kind)))
				{
					foreach (string line in File.ReadLines(CollectedPath(kind)).Where(l => l.Trim().Length > 0))
					{
						_collected[kind].Add(JsonNode.Parse(line).AsObject());
					}
				}
			}
			foreach (JsonObject record in _collected["tracking"])
			{
				_trackedUrls.Add((string)record["url"]);
			}
		}

		private void Keep(string kind, JsonObject record)
		{
			lock (_collected)
			{
				List<JsonObject> list = _collected[kind];
				JsonObject kept = new JsonObject { ["seq"] = list.Count == 0 ? 1 : (int)list[list.Count - 1]["seq"] + 1 };
				foreach (KeyValuePair<string, JsonNode> field in record.ToList())
				{
					record.Remove(field.Key);
					kept[field.Key] = field.Value;
				}
				list.Add(kept);
				File.AppendAllText(CollectedPath(kind), kept.ToJsonString(LineOptions) + "\n");
			}
		}

		private void ResetCollected()
		{
			lock (_collected)
			{
				foreach (string kind in _collected.Keys)
				{
					_collected[kind].Clear();
					File.Delete(CollectedPath(kind));
				}
				_trackedUrls.Clear();
			}
		}

		// One tracking call; its query pairs in the order sent. A URL seen before (the client may send a queued one
		// again after a restart) is kept too, marked as a repeat.
		private Answer Track(Req req)
		{
			if (req.Segments.Length != 2)
			{
				return Error(404, "tracking calls are /w/<callId>?...");
			}
			JsonObject parameters = new JsonObject();
			foreach (KeyValuePair<string, string> pair in req.Query)
			{
				parameters[pair.Key] = pair.Value;
			}
			bool repeat;
			lock (_collected)
			{
				repeat = !_trackedUrls.Add(req.RawUrl);
			}
			Keep("tracking", new JsonObject { ["time"] = Now.ToString("o"), ["call"] = req.Segments[1], ["params"] = parameters,
				["repeat"] = repeat, ["url"] = req.RawUrl });
			return new Answer(200, string.Empty, "text/plain");
		}

		private Answer ErrorReport(Req req)
		{
			if (req.Method != "POST" || req.Segments.Length != 3 || req.Segments[2] != "reports")
			{
				return Error(404, "error reports are POST /ea/<envId>/reports");
			}
			JsonNode report = ParseJson(req.Body);
			if (report == null)
			{
				return Error(400, "the report must be JSON");
			}
			Keep("errors", new JsonObject { ["time"] = Now.ToString("o"), ["environment"] = req.Segments[1], ["report"] = report });
			return new Answer(202, "{}");
		}

		// GET /_admin/tracking or /_admin/errors: the records after ?since=SEQ, filtered by any other query pair: for
		// tracking call=... or a parameter (name=funnel), for errors a report field (severity=error). DELETE clears.
		private Answer Collected(Req req, string kind)
		{
			lock (_collected)
			{
				if (req.Method == "DELETE")
				{
					_collected[kind].Clear();
					File.Delete(CollectedPath(kind));
					return new Answer(204);
				}
				int since = int.Parse(req.Q("since") ?? "0");
				IEnumerable<JsonObject> records = _collected[kind].Where(r => (int)r["seq"] > since);
				foreach (KeyValuePair<string, string> filter in req.Query.Where(p => p.Key != "since"))
				{
					records = records.Where(r => Field(r, filter.Key) == filter.Value);
				}
				return Json(new JsonArray(records.Select(r => r.DeepClone()).ToArray()));
			}
		}

		private static string Field(JsonObject record, string key)
		{
			JsonNode node = record[key] ?? record["params"]?[key] ?? record["report"]?[key];
			return node == null ? null : node is JsonValue ? node.ToString() : node.ToJsonString();
		}
	}
}

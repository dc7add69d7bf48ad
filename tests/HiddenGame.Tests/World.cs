// The world the tests share: the server stand-in (run as its own process, reached by the game through a relay
// that can change its answers on the way), the game booted once as the host boots it, and frame and poll helpers.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Setup;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine, the SDK and the game keep static state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HiddenGame.Tests
{
	public static class World
	{
		public static string Server { get; private set; }
		public static string Dir { get; private set; }
		static readonly HttpClient Http = new HttpClient();
		static Process _server;
		static bool _booted;
		static bool _started;

		// Before any game type is touched: SbsConstants.HIDDEN_SERVER and SBS_CONFIG_PUBLIC_KEY are read once.
		[ModuleInitializer]
		internal static void Start()
		{
			Dir = Path.Combine(Path.GetTempPath(), "hg-tests-" + Guid.NewGuid().ToString("N"));
			string config = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/', '\\')));
			string dll = Path.Combine(Application.RootPath, "stubs", "Server", "bin", config, "net10.0", "HiddenServer.dll");
			ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
			foreach (string arg in new[] { dll, "--port", "0", "--data", Path.Combine(Dir, "server"), "--quiet" })
			{
				start.ArgumentList.Add(arg);
			}
			_server = Process.Start(start);
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
			string line;
			while ((line = _server.StandardOutput.ReadLine()) != null && !line.Contains("ready on "))
			{
			}
			if (line == null)
			{
				throw new InvalidOperationException("the server stand-in did not start: " + dll);
			}
			Server = line.Substring(line.IndexOf("http://")).Split(' ')[0];
			Environment.SetEnvironmentVariable("HIDDEN_SERVER", "http://127.0.0.1:" + Relay.Start(new Uri(Server).Port));
			// As host/start.sh does: the game checks the stand-in's configs with the stand-in's key.
			Environment.SetEnvironmentVariable("HIDDEN_CONFIG_PUBLIC_KEY", ((string)Admin("GET", "/_admin/config-public-key")).Trim());
			Application.persistentDataPath = Path.Combine(Dir, "persistent");
			Directory.CreateDirectory(Application.persistentDataPath);
		}

		static void Stop()
		{
			try
			{
				_server.Kill();
				_server.WaitForExit(2000);
				Directory.Delete(Dir, true);
			}
			catch (Exception)
			{
			}
		}

		// The boot scene as the host builds it; then frames until the player is signed in and the main menu shows. A
		// game that a test before left on another screen goes back to the main menu of its episode, as the game goes there.
		public static void Boot()
		{
			Func<bool> atMainMenu = () => Get<ISbsCoreService>().state == AuthState.Authenticated
				&& Get<UIFlowModel>().CurrentMainView.View == MainView.MainMenuScene && Get<Player>().CurrentEpisode != null;
			if (!_booted)
			{
				_booted = true;
				HiddenHost.SceneBuilder.RegisterScenes();
				HiddenHost.SceneBuilder.BuildBoot();
			}
			else if (_started && !Until(atMainMenu, 5))
			{
				Get<LoadEpisodeSignal>().Dispatch(Get<Player>().CurrentEpisodeId);
			}
			Assert.True(Until(atMainMenu, 60), "the game did not start");
			_started = true;
		}

		// The object at a host path, if it is on the screen.
		public static GameObject Find(string path)
		{
			try
			{
				GameObject go = HiddenHost.Program.Find(path);
				return go.activeInHierarchy ? go : null;
			}
			catch (ArgumentException)
			{
				return null;
			}
		}

		public static string Text(string path)
		{
			GameObject go = Find(path);
			return go != null ? go.GetComponent<Text>().text : null;
		}

		// The host path of an object.
		public static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		// A line of the host's input, as a person types it, once the screen has settled.
		public static void Host(string line)
		{
			HiddenHost.Program.Execute("wait 0.5", TextWriter.Null);
			StringWriter output = new StringWriter();
			HiddenHost.Program.Execute(line, output);
			Assert.True(output.ToString().Length == 0, line + ": " + output);
		}

		// The end-round screen's continue button, once it shows.
		public static GameObject EndRoundContinueButton()
		{
			GameObject end = Find("EndRoundScene");
			return end == null ? null : end.GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == "ContinueButton")?.gameObject;
		}

		public static T Get<T>()
		{
			return ((HiddenRootContext)Context.firstContext).injectionBinder.GetInstance<T>();
		}

		// Runs frames until the condition holds (an exception counts as not yet), with real time passing for the
		// game's worker threads and the servers.
		public static bool Until(Func<bool> condition, double seconds = 15)
		{
			DateTime end = DateTime.UtcNow.AddSeconds(seconds);
			while (!Holds(condition))
			{
				if (DateTime.UtcNow > end)
				{
					return false;
				}
				PlayerLoop.Step();
				Thread.Sleep(5);
			}
			return true;
		}

		static bool Holds(Func<bool> condition)
		{
			try
			{
				return condition();
			}
			catch (Exception)
			{
				return false;
			}
		}

		// A call to the stand-in's own hooks (/_admin, /_test); the answer's body, JSON where it is JSON.
		public static JsonNode Admin(string method, string path, string body = null)
		{
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), Server + path);
			if (body != null)
			{
				request.Content = new StringContent(body, Encoding.UTF8, "application/json");
			}
			using (HttpResponseMessage response = Http.Send(request))
			{
				string text = response.Content.ReadAsStringAsync().Result;
				Assert.True(response.IsSuccessStatusCode, method + " " + path + ": " + (int)response.StatusCode + " " + text);
				return text.Length > 0 && (text[0] == '{' || text[0] == '[') ? JsonNode.Parse(text) : JsonValue.Create(text);
			}
		}
	}

	// A TCP relay from the game to the stand-in. While Swap holds two strings of equal length, the first is replaced
	// by the second in the stand-in's answers, as a man in the middle would.
	public static class Relay
	{
		public static volatile string[] Swap;

		public static int Start(int target)
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Task.Run(async () =>
			{
				while (true)
				{
					TcpClient client = await listener.AcceptTcpClientAsync();
					_ = Pipe(client, target);
				}
			});
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		static async Task Pipe(TcpClient client, int target)
		{
			using (client)
			using (TcpClient server = new TcpClient())
			{
				await server.ConnectAsync(IPAddress.Loopback, target);
				await Task.WhenAny(Copy(client.GetStream(), server.GetStream(), false), Copy(server.GetStream(), client.GetStream(), true));
			}
		}

		static async Task Copy(Stream from, Stream to, bool answers)
		{
			byte[] buffer = new byte[1 << 16];
			try
			{
				int n;
				while ((n = await from.ReadAsync(buffer, 0, buffer.Length)) > 0)
				{
					string[] swap = Swap;
					if (answers && swap != null)
					{
						string text = Encoding.Latin1.GetString(buffer, 0, n).Replace(swap[0], swap[1]);
						Encoding.Latin1.GetBytes(text, 0, n, buffer, 0);
					}
					await to.WriteAsync(buffer, 0, n);
				}
			}
			catch (Exception)
			{
			}
		}
	}
}

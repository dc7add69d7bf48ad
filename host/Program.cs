// The start: does what the Unity player and the boot scene do, then runs frames and reads a person's input,
// one command a line, from standard input or from a file named on the command line:
//   wait SECONDS | tap PATH | drag PATH X Y | hold PATH SECONDS | back | pause | resume | type TEXT | lowmemory |
//   trim LEVEL | network wifi|mobile|none | notifications | tree [PATH] | quit
// Options: --data DIR (persistent data path; default .persistent under the project root); --low-ram (the device
// reports low RAM); --network wifi|mobile|none (the device's connection from the first frame).
// With the server stand-in: host/start.sh (starts stubs/Server, runs this host against it, stops the server).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Java;
using UnityEngine.UI;

namespace HiddenHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string dataPath = null;
			TextReader input = Console.In;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--data" && i + 1 < args.Length)
				{
					dataPath = args[++i];
				}
				else if (args[i] == "--low-ram")
				{
					LowMemoryWarningService.LowRamDevice = 1;
				}
				else if (args[i] == "--network" && i + 1 < args.Length)
				{
					Application.internetReachability = Reachability(args[++i]);
				}
				else
				{
					input = new StreamReader(args[i]);
				}
			}
			Application.persistentDataPath = Path.GetFullPath(dataPath ?? Path.Combine(Application.RootPath, ".persistent"));
			Directory.CreateDirectory(Application.persistentDataPath);
			SceneBuilder.RegisterScenes();
			SceneBuilder.BuildBoot();
			PlayerLoop.Run(1f);
			string line;
			while ((line = input.ReadLine()) != null && !Application.QuitRequested)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				Console.WriteLine("> " + line);
				if (!Execute(line, Console.Out))
				{
					break;
				}
			}
			PlayerLoop.Quit();
			return 0;
		}

		// Runs one command; false on quit.
		public static bool Execute(string line, TextWriter output)
		{
			string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string verb = parts[0].ToLowerInvariant();
			try
			{
				switch (verb)
				{
					case "quit":
						return false;
					case "wait":
						PlayerLoop.Run(Number(parts, 1));
						break;
					case "tree":
						output.Write(Tree(parts.Length > 1 ? Find(parts[1]) : null));
						break;
					case "pause":
					case "resume":
						// The app sent to the background, or brought back.
						if (verb == "pause")
						{
							PlayerLoop.Focus(false);
						}
						PlayerLoop.Pause(verb == "pause");
						if (verb == "resume")
						{
							PlayerLoop.Focus(true);
						}
						PlayerLoop.Run(0.5f);
						break;
					case "type":
						// Text typed on the open on-screen keyboard, and sent.
						if (!TouchScreenKeyboard.visible)
						{
							throw new ArgumentException("no keyboard is open");
						}
						TouchScreenKeyboard.Current.Submit(line.Trim().Substring(4).Trim());
						PlayerLoop.Run(0.5f);
						break;
					case "lowmemory":
						// The system's low-memory call, and its trim-memory call with a level.
						LowMemoryWarningService.SendLowMemory();
						PlayerLoop.Run(0.5f);
						break;
					case "trim":
						LowMemoryWarningService.SendTrimMemory(int.Parse(parts[1], CultureInfo.InvariantCulture));
						PlayerLoop.Run(0.5f);
						break;
					case "network":
						// The device's connection: wifi, mobile data or none.
						Application.internetReachability = Reachability(parts[1]);
						break;
					case "notifications":
						// The local notifications scheduled on the device, with the time each would show.
						foreach (EtceteraAndroid.Notification n in EtceteraAndroid.ScheduledNotifications)
						{
							output.WriteLine(n.requestCode + " \"" + n.title + "\" \"" + n.subtitle + "\" at " + n.fireTimeUtc.ToString("u") + " (in " + (n.fireTimeUtc - DateTime.UtcNow).ToString(@"d\.hh\:mm\:ss") + ")");
						}
						break;
					case "back":
						Input.PressKey(KeyCode.Escape);
						PlayerLoop.Run(0.5f);
						break;
					case "tap":
						Tap(Find(parts[1]));
						PlayerLoop.Run(0.5f);
						break;
					case "drag":
						Drag(Find(parts[1]), new Vector2(Number(parts, 2), Number(parts, 3)));
						PlayerLoop.Run(0.5f);
						break;
					case "hold":
						Hold(Find(parts[1]), Number(parts, 2));
						PlayerLoop.Run(0.5f);
						break;
					default:
						output.WriteLine("unknown command: " + verb);
						break;
				}
			}
			catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException)
			{
				output.WriteLine(e.Message);
			}
			return true;
		}

		static NetworkReachability Reachability(string name)
		{
			return name == "wifi" ? NetworkReachability.ReachableViaLocalAreaNetwork
				: name == "mobile" ? NetworkReachability.ReachableViaCarrierDataNetwork
				: name == "none" ? NetworkReachability.NotReachable : throw new ArgumentException("network wifi|mobile|none");
		}

		static float Number(string[] parts, int index)
		{
			return float.Parse(parts[index], CultureInfo.InvariantCulture);
		}

		// A path of names from a root object down, "/" between them; among same-named objects at a step, the first
		// (active ones first) that has the rest of the path.
		public static GameObject Find(string path)
		{
			Transform found = Find(Roots(), path.Trim('/').Split('/'), 0);
			if (found == null)
			{
				throw new ArgumentException("no object at " + path);
			}
			return found.gameObject;
		}

		static Transform Find(IEnumerable<Transform> level, string[] names, int index)
		{
			foreach (Transform t in level.Where(t => t.name == names[index]).OrderBy(t => t.gameObject.activeInHierarchy ? 0 : 1))
			{
				Transform found = index == names.Length - 1 ? t : Find(t.Cast<Transform>(), names, index + 1);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		static IEnumerable<Transform> Roots()
		{
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && (t.gameObject.hideFlags & HideFlags.HideInHierarchy) == 0);
		}

		// A UI object gets the click as the EventSystem would deliver it; any other object gets a mouse press
		// and release at its place on the screen, for the game's own raycasts.
		static void Tap(GameObject go)
		{
			if (UIInput.IsUI(go))
			{
				if (!UIInput.Click(go))
				{
					// A touch the UI there does not take still reaches the game as a touch of the screen, as on a device.
					Console.WriteLine("not delivered: " + UIInput.LastRefusal + " (a touch of the screen)");
					Input.Tap(UIInput.ScreenPositionOf(go));
				}
			}
			else
			{
				Input.Tap(UIInput.ScreenPositionOf(go));
			}
		}

		static void Drag(GameObject go, Vector2 to)
		{
			if (UIInput.IsUI(go))
			{
				if (!UIInput.Drag(go, to))
				{
					Console.WriteLine("not delivered: " + UIInput.LastRefusal);
				}
			}
			else
			{
				Input.Press(UIInput.ScreenPositionOf(go));
				PlayerLoop.Run(0.2f);
				Input.Move(to);
				PlayerLoop.Run(0.2f);
				Input.Release();
			}
		}

		static void Hold(GameObject go, float seconds)
		{
			if (UIInput.IsUI(go))
			{
				if (!UIInput.Hold(go, seconds))
				{
					Console.WriteLine("not delivered: " + UIInput.LastRefusal);
				}
			}
			else
			{
				Input.Press(UIInput.ScreenPositionOf(go));
				PlayerLoop.Run(seconds);
				Input.Release();
			}
		}

		// The screen: the active hierarchy, with each Text's text and each Toggle's state.
		public static string Tree(GameObject from)
		{
			StringBuilder sb = new StringBuilder();
			IEnumerable<Transform> start = from != null ? new[] { from.transform } : Roots();
			foreach (Transform t in start)
			{
				Print(t, 0, sb);
			}
			return sb.ToString();
		}

		static void Print(Transform t, int depth, StringBuilder sb)
		{
			if (!t.gameObject.activeInHierarchy || (t.gameObject.hideFlags & HideFlags.HideInHierarchy) != 0)
			{
				return;
			}
			sb.Append(' ', depth * 2).Append(t.name);
			Text text = t.GetComponent<Text>();
			if (text != null && !string.IsNullOrEmpty(text.text))
			{
				sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
			}
			Toggle toggle = t.GetComponent<Toggle>();
			if (toggle != null)
			{
				sb.Append(toggle.isOn ? " [x]" : " [ ]");
			}
			sb.AppendLine();
			foreach (Transform child in t)
			{
				Print(child, depth + 1, sb);
			}
		}
	}
}

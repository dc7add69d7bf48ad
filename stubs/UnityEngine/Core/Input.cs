// Stand-in for Unity's Input, Touch, Screen and SystemInfo (not Unity's code).
// Host hooks: Input.Press(Vector2 screen), Input.Move(Vector2 screen), Input.Release(), Input.Tap(Vector2 screen),
// Input.PressKey(KeyCode). Queued events are applied one transition per frame, so a press and its release land in
// different frames as on a device; mouse button 0, "Fire1" and a single touch all follow the simulated pointer.
// Screen.width/height/dpi are settable (default 1280x720 at 240 dpi, landscape).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public static class Input
	{
		enum Kind
		{
			Press,
			Move,
			Release,
			Key
		}

		struct Event
		{
			public Kind Kind;
			public Vector2 Position;
			public KeyCode Key;
		}

		static readonly Queue<Event> s_queue = new Queue<Event>();
		static bool s_held;
		static bool s_down;
		static bool s_up;
		static Vector2 s_lastPosition;
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keysHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool simulateMouseWithTouches { get; set; } = true;
		/// <summary>
		/// Fixed here, while Unity reads these from the device: touch supported, no mouse, no typed
		/// text, zero acceleration, landscape.
		/// </summary>
		public static bool touchSupported { get { return true; } }
		public static bool mousePresent { get { return false; } }
		public static string inputString { get { return ""; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.LandscapeLeft; } }

		public static void Press(Vector2 screen)
		{
			s_queue.Enqueue(new Event { Kind = Kind.Press, Position = screen });
		}

		public static void Move(Vector2 screen)
		{
			s_queue.Enqueue(new Event { Kind = Kind.Move, Position = screen });
		}

		public static void Release()
		{
			s_queue.Enqueue(new Event { Kind = Kind.Release });
		}

		public static void Tap(Vector2 screen)
		{
			Press(screen);
			Release();
		}

		public static void PressKey(KeyCode key)
		{
			s_queue.Enqueue(new Event { Kind = Kind.Key, Key = key });
		}

		public static bool HasPendingEvents
		{
			get { return s_queue.Count > 0; }
		}

		public static bool IsHeld
		{
			get { return s_held; }
		}

		internal static void BeginFrame()
		{
			s_lastPosition = mousePosition;
			while (s_queue.Count > 0)
			{
				Event e = s_queue.Peek();
				if (e.Kind == Kind.Press)
				{
					if (s_held)
					{
						s_queue.Dequeue();
						continue;
					}
					s_queue.Dequeue();
					mousePosition = new Vector3(e.Position.x, e.Position.y, 0f);
					s_lastPosition = mousePosition;
					s_held = true;
					s_down = true;
					return;
				}
				if (e.Kind == Kind.Release)
				{
					s_queue.Dequeue();
					if (s_held)
					{
						s_held = false;
						s_up = true;
						return;
					}
					continue;
				}
				if (e.Kind == Kind.Move)
				{
					s_queue.Dequeue();
					mousePosition = new Vector3(e.Position.x, e.Position.y, 0f);
					return;
				}
				// A queued key counts as down and up in one frame and is never held, while Unity
				// keeps a key held between its down and up frames.
				s_queue.Dequeue();
				s_keysDown.Add(e.Key);
				s_keysUp.Add(e.Key);
				return;
			}
		}

		internal static void EndFrame()
		{
			s_down = false;
			s_up = false;
			s_keysDown.Clear();
			s_keysUp.Clear();
		}

		/// <summary>
		/// Only these names follow the pointer; other buttons give false here, while Unity reads
		/// them from its input settings.
		/// </summary>
		static bool IsPointer(string buttonName)
		{
			return buttonName == "Fire1" || buttonName == "Submit" || buttonName == "Mouse0";
		}

		public static bool GetButtonDown(string buttonName) { return IsPointer(buttonName) && s_down; }
		public static bool GetButtonUp(string buttonName) { return IsPointer(buttonName) && s_up; }
		public static bool GetButton(string buttonName) { return IsPointer(buttonName) && (s_held || s_down); }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }
		public static bool GetMouseButton(int button) { return button == 0 && (s_held || s_down); }
		/// <summary>
		/// Axes are always zero in this stub, unlike Unity, which reads configured axes.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key) || (key == KeyCode.Mouse0 && s_down); }
		public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key) || (key == KeyCode.Mouse0 && s_up); }
		public static bool GetKey(KeyCode key) { return s_keysHeld.Contains(key) || s_keysDown.Contains(key) || (key == KeyCode.Mouse0 && (s_held || s_down)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }

		/// <summary>
		/// Names are matched against the KeyCode enum ignoring case and unknown ones give None,
		/// while Unity uses its own key names such as "up" and throws on an unknown one.
		/// </summary>
		static KeyCode KeyFromName(string name)
		{
			KeyCode k;
			return Enum.TryParse(name, true, out k) ? k : KeyCode.None;
		}

		public static bool anyKeyDown
		{
			get { return s_down || s_keysDown.Count > 0; }
		}

		public static bool anyKey
		{
			get { return s_held || s_down || s_keysDown.Count > 0; }
		}

		public static int touchCount
		{
			get { return s_held || s_down || s_up ? 1 : 0; }
		}

		public static Touch[] touches
		{
			get { return touchCount == 0 ? new Touch[0] : new[] { GetTouch(0) }; }
		}

		public static Touch GetTouch(int index)
		{
			if (index != 0 || touchCount == 0)
			{
				throw new ArgumentException("Index out of bounds.");
			}
			Vector2 pos = mousePosition;
			Vector2 delta = pos - (Vector2)s_lastPosition;
			TouchPhase phase = s_down ? TouchPhase.Began : s_up ? TouchPhase.Ended : delta.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
			// At most one touch exists here and its tapCount is always 1, while Unity reports each
			// finger and counts taps.
			return new Touch { fingerId = 0, position = pos, deltaPosition = delta, deltaTime = Time.deltaTime, tapCount = 1, phase = phase };
		}
	}

	public enum DeviceOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		FaceUp,
		FaceDown
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 240f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait { get; set; }
		public static bool autorotateToPortraitUpsideDown { get; set; }
		public static bool autorotateToLandscapeLeft { get; set; } = true;
		public static bool autorotateToLandscapeRight { get; set; } = true;
		public static bool fullScreen { get; set; } = true;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		public static void SetResolution(int w, int h, bool full)
		{
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "StandIn Android Device";
		public static string deviceName { get; set; } = "stand-in";
		public static string operatingSystem { get; set; } = "Android OS 7.0 / API-24";
		public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 3.0";
		public static string graphicsDeviceName { get; set; } = "StandIn GPU";
		public static int systemMemorySize { get; set; } = 2048;
		public static int graphicsMemorySize { get; set; } = 512;
		public static int processorCount { get; set; } = 4;
		public static string deviceUniqueIdentifier { get; set; } = "standin-device-0001";
		public static int maxTextureSize { get; set; } = 4096;
	}
}

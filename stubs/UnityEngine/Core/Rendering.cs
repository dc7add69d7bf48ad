// Stand-in for Unity's Camera, Renderer, SpriteRenderer, MeshRenderer and ParticleSystem (not Unity's code).
// Nothing is drawn. Camera maps screen, viewport and world points for orthographic and perspective cameras over Screen's size;
// cameras are orthographic by default (the game is 2D), and Camera.main falls back to the first camera when none is tagged MainCamera.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	public sealed class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
		public Color backgroundColor { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture { get; set; }

		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				// Unity returns null when no enabled camera is tagged MainCamera, but this stub
				// falls back to the camera with the lowest depth.
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}

		public static Camera current
		{
			// Unity gives the camera being rendered, or null outside rendering, but this stub
			// always returns main.
			get { return main; }
		}

		public static Camera[] allCameras
		{
			get { return Object.FindObjectsOfType<Camera>().OrderBy(c => c.depth).ToArray(); }
		}

		public static int allCamerasCount
		{
			get { return allCameras.Length; }
		}

		public int pixelWidth
		{
			get { return Mathf.Max(1, (int)(Screen.width * rect.width)); }
		}

		public int pixelHeight
		{
			get { return Mathf.Max(1, (int)(Screen.height * rect.height)); }
		}

		public Rect pixelRect
		{
			get { return new Rect(Screen.width * rect.x, Screen.height * rect.y, pixelWidth, pixelHeight); }
		}

		public float aspect
		{
			get { return (float)pixelWidth / pixelHeight; }
		}

		float HalfHeight(float distance)
		{
			return orthographic ? orthographicSize : Mathf.Abs(distance) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfHeight(v.z);
			Vector3 local = new Vector3((v.x * 2f - 1f) * hh * aspect, (v.y * 2f - 1f) * hh, v.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hh = HalfHeight(local.z);
			if (hh == 0f)
			{
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3(local.x / (hh * aspect) * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 s)
		{
			Rect r = pixelRect;
			return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(s));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(p));
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			return ViewportPointToRay(ScreenToViewportPoint(s));
		}

		public Ray ViewportPointToRay(Vector3 v)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.rotation * Vector3.forward : (near - transform.position).normalized;
			return new Ray(near, dir);
		}

		/// <summary>
		/// This is empty, while Unity renders the camera's view.
		/// </summary>
		public void Render()
		{
		}
	}

	public class Renderer : Component
	{
		bool _enabled = true;
		Material _material;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		/// <summary>
		/// Unity reports whether any camera sees the renderer, but this stub only checks enabled
		/// and the active hierarchy.
		/// </summary>
		public bool isVisible
		{
			get { return _enabled && gameObject.activeInHierarchy; }
		}

		/// <summary>
		/// Unity's getter returns a per-renderer copy of the shared material, but here material and
		/// sharedMaterial are the same object.
		/// </summary>
		public Material material
		{
			get
			{
				if (_material == null)
				{
					_material = Assets.Register(new Material((Shader)null) { name = "Default-Material" });
				}
				return _material;
			}
			set { _material = value; }
		}

		public Material sharedMaterial
		{
			get { return material; }
			set { _material = value; }
		}

		/// <summary>
		/// Only one material is kept, so this returns a one-element array and setting it keeps only
		/// the first entry, unlike Unity.
		/// </summary>
		public Material[] materials
		{
			get { return new[] { material }; }
			set { _material = value != null && value.Length > 0 ? value[0] : null; }
		}

		public Material[] sharedMaterials
		{
			get { return materials; }
			set { materials = value; }
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }

		public override Bounds bounds
		{
			get
			{
				if (sprite == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds b = sprite.bounds;
				Vector3 min = transform.TransformPoint(b.min);
				Vector3 max = transform.TransformPoint(b.max);
				Bounds r = new Bounds(min, Vector3.zero);
				r.Encapsulate(max);
				return r;
			}
		}
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get; set; }
	}

	public sealed class ParticleSystem : Component, IEngineUpdate
	{
		float _time;
		bool _playing;
		bool _emitting;

		public ParticleSystem()
		{
			PlayerLoop.RegisterEngine(this);
		}

		public float duration { get; set; } = 1f;
		public float startLifetime { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; }
		public float startSize { get; set; } = 1f;
		public float startSpeed { get; set; } = 5f;
		public float startDelay { get; set; }
		public Color startColor { get; set; } = Color.white;
		public float playbackSpeed { get; set; } = 1f;
		public float emissionRate { get; set; } = 10f;
		public bool enableEmission { get; set; } = true;
		public int maxParticles { get; set; } = 1000;

		public float time
		{
			get { return _time; }
			set { _time = value; }
		}

		public bool isPlaying
		{
			get { return _playing; }
		}

		public bool isStopped
		{
			get { return !_playing; }
		}

		/// <summary>
		/// This is always false here, and Pause makes isStopped true instead, unlike Unity.
		/// </summary>
		public bool isPaused
		{
			get { return false; }
		}

		public bool isEmitting
		{
			get { return _emitting; }
		}

		/// <summary>
		/// Unity counts live particles, but this stub gives 1 while emitting and 0 otherwise.
		/// </summary>
		public int particleCount
		{
			get { return _emitting ? 1 : 0; }
		}

		ParticleSystem[] Group(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Group(withChildren))
			{
				p._time = 0f;
				p._playing = true;
				p._emitting = true;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Group(withChildren))
			{
				p._emitting = false;
				p._playing = false;
			}
		}

		public void Pause()
		{
			_playing = false;
		}

		public void Clear()
		{
		}

		public void Clear(bool withChildren)
		{
		}

		public void Simulate(float t)
		{
			_time += t;
		}

		public void Emit(int count)
		{
		}

		void IEngineUpdate.EngineUpdate(float deltaTime)
		{
			if (!_playing)
			{
				return;
			}
			_time += deltaTime * playbackSpeed;
			if (!loop && _time >= startDelay + duration + startLifetime)
			{
				_playing = false;
				_emitting = false;
			}
		}
	}
}

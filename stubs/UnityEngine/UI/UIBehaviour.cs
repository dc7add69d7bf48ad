// Stand-in for Unity's UIBehaviour and the event raycasters (not Unity's code).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}

		public bool IsDestroyed()
		{
			return this == null;
		}
	}

	public abstract class BaseRaycaster : UIBehaviour
	{
		internal static readonly List<BaseRaycaster> s_raycasters = new List<BaseRaycaster>();

		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public abstract Camera eventCamera { get; }

		public virtual int sortOrderPriority { get { return int.MinValue; } }

		public virtual int renderOrderPriority { get { return int.MinValue; } }

		protected override void OnEnable()
		{
			base.OnEnable();
			if (!s_raycasters.Contains(this))
			{
				s_raycasters.Add(this);
			}
		}

		protected override void OnDisable()
		{
			s_raycasters.Remove(this);
			base.OnDisable();
		}

		public override string ToString()
		{
			return "Name: " + gameObject + "\neventCamera: " + eventCamera + "\nsortOrderPriority: " + sortOrderPriority + "\nrenderOrderPriority: " + renderOrderPriority;
		}
	}

	[RequireComponent(typeof(Camera))]
	public class PhysicsRaycaster : BaseRaycaster
	{
		protected LayerMask m_EventMask = -1;
		private Camera _camera;

		public override Camera eventCamera
		{
			get
			{
				if (_camera == null)
				{
					_camera = GetComponent<Camera>();
				}
				return _camera != null ? _camera : Camera.main;
			}
		}

		public virtual int depth
		{
			get { return eventCamera != null ? (int)eventCamera.depth : 0xFFFFFF; }
		}

		public int finalEventMask
		{
			get { return eventCamera != null ? eventCamera.cullingMask & m_EventMask : -1; }
		}

		public LayerMask eventMask
		{
			get { return m_EventMask; }
			set { m_EventMask = value; }
		}

		// The stand-in's physics is 2D only: there are no 3D colliders for this ray to find.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
		}

		internal void AppendHits(RaycastHit2D[] hits, PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			for (int i = 0; i < hits.Length; i++)
			{
				Renderer r = hits[i].collider.GetComponent<Renderer>();
				resultAppendList.Add(new RaycastResult
				{
					gameObject = hits[i].collider.gameObject,
					module = this,
					distance = hits[i].distance,
					worldPosition = hits[i].point,
					worldNormal = hits[i].normal,
					screenPosition = eventData.position,
					index = resultAppendList.Count,
					sortingLayer = r != null ? r.sortingLayerID : 0,
					sortingOrder = r != null ? r.sortingOrder : 0
				});
			}
		}
	}

	[RequireComponent(typeof(Camera))]
	public class Physics2DRaycaster : PhysicsRaycaster
	{
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			Camera cam = eventCamera;
			if (cam == null)
			{
				return;
			}
			RaycastHit2D[] hits = Physics2D.GetRayIntersectionAll(cam.ScreenPointToRay(eventData.position), cam.farClipPlane - cam.nearClipPlane, finalEventMask);
			AppendHits(hits, eventData, resultAppendList);
		}
	}

	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : UIBehaviour
	{
		public virtual bool IsModuleSupported()
		{
			return true;
		}

		public virtual bool ShouldActivateModule()
		{
			return enabled && gameObject.activeInHierarchy;
		}

		public virtual void ActivateModule()
		{
		}

		public virtual void DeactivateModule()
		{
		}

		public virtual void UpdateModule()
		{
		}

		/// <summary>
		/// Unity's base module returns false here and leaves the check to pointer input modules.
		/// This stub asks the EventSystem on the same object instead.
		/// </summary>
		public virtual bool IsPointerOverGameObject(int pointerId)
		{
			EventSystem es = GetComponent<EventSystem>();
			return es != null && es.IsPointerOverGameObject(pointerId);
		}

		public abstract void Process();
	}
}

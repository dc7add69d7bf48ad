/*
 * Event-system raycaster for 2D colliders. It casts the camera ray through the pointer across the
 * clip range and reports only hits whose transform has a renderer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems {
  [RequireComponent(typeof(Camera))]
  [AddComponentMenu("Event/Puzzle 2D Raycaster")]
  public class Puzzle2DRaycaster : PhysicsRaycaster {
    public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) {
      if (eventCamera == null) {
        return;
      }

      var hits = Physics2D.GetRayIntersectionAll(eventCamera.ScreenPointToRay(eventData.position),
        eventCamera.farClipPlane - eventCamera.nearClipPlane, finalEventMask);

      if (hits.Length == 0) {
        return;
      }

      for (int b = 0, bmax = hits.Length; b < bmax; ++b) {
        if (hits[b].transform.renderer != null) {
          RaycastResult result = new RaycastResult {
            gameObject = hits[b].collider.gameObject,
            module = this,
            distance = -hits[b].transform.renderer.sortingOrder,
            index = resultAppendList.Count,
            worldPosition = hits[b].point
          };

          resultAppendList.Add(result);
        }
      }
    }
  }
}

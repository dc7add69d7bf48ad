/*
 * A draggable sprite piece of an assembly puzzle. Pointer events go to the PointerDown, Dragged
 * and PointerUp actions only while InteractionEnabled is set. A drag moves the parent transform,
 * so every piece sharing that parent moves as one group, and the group's combined bounds center is
 * then clamped into a screen rectangle. SetupPiece must run before PickedUp is set, because it
 * creates the shadow child that PickedUp shows or hides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Alsanor.HiddenGame.Views.Puzzle {
  public class AssemblyPieceView : View, IPointerDownHandler, IDragHandler, IPointerUpHandler {
    private const int SORTING_ORDER_ABOVE_ANY_CANVAS = 1000;
    private const float SCREEN_RECT_MARGIN = 0.1f;

    [SerializeField]
    private SpriteRenderer _spriteRenderer;
    [SerializeField]
    private Color _matchColor = Color.green;
    [SerializeField]
    private Color _shadowColor = new Color(0, 0, 0, 0.3f);
    [SerializeField]
    private Vector2 _shadowOffset = new Vector2(25, -25);

    private GameObject _shadow;
    private int _pieceDepth;
    /// <summary>
    /// World-space vector from the pointer hit point to the piece, captured on pointer down so the
    /// piece keeps its grip point instead of jumping to the cursor.
    /// </summary>
    private Vector3 _offset;

    public Action<AssemblyPieceView> PointerDown = a => {};
    public Action<AssemblyPieceView> Dragged = a => {};
    public Action<AssemblyPieceView> PointerUp = a => {};

    public bool InteractionEnabled = false;

    private int _cachedPieceCount;
    private Vector3 _cachedLocalCenter;
    private Vector3 _cachedLocalPosition;

    private bool _isPossibleMatch;
    public bool IsPossibleMatch {
      get {
        return _isPossibleMatch;
      }
      set {
        if (value != _isPossibleMatch) {
          _isPossibleMatch = value;
          _spriteRenderer.color = value ? _matchColor : Color.white;
        }
      }
    }

    private bool _pickedUp;
    public bool PickedUp {
      get {
        return _pickedUp;
      }
      set {
        _pickedUp = value;
        _shadow.SetActive(value);
      }
    }

    /// <summary>
    /// Static, so the first piece to look it up fixes the camera for every piece; the search runs
    /// through this object's parents.
    /// </summary>
    private static Camera _camera;

    public Camera Camera {
      get {
        if (_camera == null) {
          _camera = GetComponentInParent<Camera>();
        }

        return _camera;
      }
    }

    private static Rect _screenRect;

    public Rect ScreenRect {
      get {
        // default(Rect) marks the not-yet-computed state, and the result is then shared by all
        // pieces. The viewport corners (0.1,0.1) and (0.9,0.9) become world points, so the
        // rectangle spans the middle 80% of the view on each axis.
        if (_screenRect == default(Rect)) {
          var minPos = Camera.ViewportToWorldPoint(new Vector3(
            SCREEN_RECT_MARGIN,
            SCREEN_RECT_MARGIN)
          );

          var maxPos = Camera.ViewportToWorldPoint(new Vector3(
            1 - SCREEN_RECT_MARGIN,
            1 - SCREEN_RECT_MARGIN)
          );

          _screenRect = new Rect(
            minPos.x,
            minPos.y,
            maxPos.x - minPos.x,
            maxPos.y - minPos.y
          );
        }

        return _screenRect;
      }
    }

    public Transform Container {
      get {
        return transform.parent;
      }
    }

    public List<AssemblyPieceView> AttachedPieces {
      get {
        return Container.GetComponentsInChildren<AssemblyPieceView>().ToList();
      }
    }

    public Bounds Bounds {
      get {
        return _spriteRenderer.bounds;
      }
    }

    /// <summary>
    /// Packs a layer above other canvases into the renderer's order as 1000 × (value + 1) +
    /// pieceDepth. For value 2 and depth 7 the setter writes 3007, and the getter returns (3007 −
    /// 7) / 1000 − 1 = 2, so depth orders pieces within one layer without changing the reported
    /// value.
    /// </summary>
    public int SortingOrder {
      get {
        return ((_spriteRenderer.sortingOrder - _pieceDepth) / SORTING_ORDER_ABOVE_ANY_CANVAS) - 1;
      }

      set {
        _spriteRenderer.sortingOrder = SORTING_ORDER_ABOVE_ANY_CANVAS * (value + 1) + _pieceDepth;
      }
    }

    public void SetupPiece(Sprite sprite, int pieceDepth) {
      _spriteRenderer.sprite = sprite;
      _pieceDepth = pieceDepth;
      SetupShadow(sprite);
    }

    private void SetupShadow(Sprite sprite) {
      var shadow = new GameObject("shadow");
      var spriteRenderer = shadow.AddComponent<SpriteRenderer>();

      spriteRenderer.sprite = sprite;
      spriteRenderer.material = _spriteRenderer.material;
      spriteRenderer.color = _shadowColor;
      // 1000 is the lowest order the SortingOrder setter produces for non-negative values, so the
      // shadow sits at or below every piece placed that way.
      spriteRenderer.sortingOrder = SORTING_ORDER_ABOVE_ANY_CANVAS;

      shadow.transform.SetParent(transform);
      shadow.transform.localPosition = _shadowOffset;
      shadow.transform.localScale = Vector3.one;
      shadow.SetActive(false);

      _shadow = shadow;
    }

    public void OnPointerDown(PointerEventData eventData) {
      if (!InteractionEnabled) {
        return;
      }

      _offset = transform.position - eventData.pointerCurrentRaycast.worldPosition;

      PointerDown(this);
    }

    public void OnDrag(PointerEventData eventData) {
      if (!InteractionEnabled) {
        return;
      }

      var worldPoint = Camera.ScreenToWorldPoint(Input.mousePosition) + _offset;
      worldPoint.z = transform.position.z;

      var delta = worldPoint - transform.position;

      Container.Translate(delta);

      // The clamp uses the group center rather than this piece. With a local center of (2,0), the
      // container dragged to (9,0) and ScreenRect.xMax at 10, the center 11 is clamped to 10 and
      // the container is set back to 8. GetLocalCenter refreshes _cachedLocalCenter, which the
      // next line reuses.
      var clampedCenterPosition = ClampInScreen(Container.position + GetLocalCenter());
      Container.position = clampedCenterPosition - _cachedLocalCenter;

      Dragged(this);
    }

    public void OnPointerUp(PointerEventData eventData) {
      if (!InteractionEnabled) {
        return;
      }

      PointerUp(this);
    }

    public Vector3 GetGlobalCenter(List<AssemblyPieceView> attachedPieces = null) {
      attachedPieces = attachedPieces ?? AttachedPieces;
      // Starts from the first piece's bounds and grows them to contain every piece, so the list
      // must not be empty.
      var bounds = new Bounds(attachedPieces[0].Bounds.center, attachedPieces[0].Bounds.size);

      foreach (var piece in attachedPieces) {
        bounds.Encapsulate(piece.Bounds);
      }

      return bounds.center;
    }

    private Vector3 GetLocalCenter() {
      var attachedPieces = AttachedPieces;

      // Recomputes only when pieces join or leave the group or this piece moves within it. A count
      // starting at 0 forces the first computation. Storing the center relative to the container
      // keeps it valid while the whole container is translated.
      if (attachedPieces.Count != _cachedPieceCount || _cachedLocalPosition != transform.localPosition) {
        _cachedPieceCount = attachedPieces.Count;
        _cachedLocalPosition = transform.localPosition;

        var globalCenter = GetGlobalCenter(attachedPieces);
        _cachedLocalCenter = globalCenter - Container.position;
      }

      return _cachedLocalCenter;
    }

    private Vector3 ClampInScreen(Vector3 position) {
      position.x = Mathf.Clamp(position.x, ScreenRect.xMin, ScreenRect.xMax);
      position.y = Mathf.Clamp(position.y, ScreenRect.yMin, ScreenRect.yMax);

      return position;
    }
  }
}

/*
 * A fingerprint part that reports pointer down only while Active, and pointer up always. It owns a
 * thumbnail, a clone of itself made on first setup and stripped of input and the incorrect effect.
 * The thumbnail can be shown and positioned in place of the original while it is dragged.
 */
using strange.extensions.mediation.impl;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Alsanor.HiddenGame.Views.Puzzle {
  public class FingerprintPartView : View {

    public event Action <FingerprintPartView>OnDown = a => { };

    public int Id { get; private set; }

    [Range(0, 1)]
    [SerializeField]
    private float _inactiveAlpha = 0.5f;

    [SerializeField]
    private Image _image;
    [SerializeField]
    private Image _frame;
    [SerializeField]
    private Image _bg;
    [SerializeField]
    private GameObject _incorrectEffect;

    private FingerprintPartView _thumb;

    public bool Snapping = false;
    public bool Active = true;

    public void SetupFingerprintPart(Sprite sprite, int id) {
      _image.sprite = sprite;

      Id = id;

      if (_thumb == null) {
        // Cloned after the sprite is set, so the copy starts with it. The clone keeps its own copy
        // of the background, since _bg is destroyed only on this instance below.
        var thumb = (GameObject)Instantiate(gameObject);
        thumb.SetActive(false);

        _thumb = thumb.GetComponent<FingerprintPartView>();
        _thumb.enabled = false;
        Destroy(_thumb._incorrectEffect.gameObject);
        Destroy(_thumb.GetComponent<PointerListener>());

        var rt = _thumb.GetComponent<RectTransform>();
        rt.parent = transform.parent;
        rt.localScale = Vector3.one;
        rt.localPosition = Vector3.zero;
        rt.sizeDelta = new Vector2(rt.anchorMax.x - rt.anchorMin.x, rt.anchorMax.y - rt.anchorMin.y);

        // The clone first goes under this part's parent to take its scale and position there. It
        // then moves to the first Canvas above, inactive ones included, keeping its world
        // placement.
        rt.SetParent(transform.GetComponentsInParent<Canvas>(true)[0].transform);
      }

      _thumb._image.sprite = sprite;

      var picker = GetComponent<PointerListener>();
      picker.onDown.AddListener(a => {
        if (Active) {
          OnDown(this);
        }
      });

      picker.onUp.AddListener(a => {
        // Release sends null even when the part is inactive, which listeners receive as the end of
        // the press.
        OnDown(null);
      });

      _incorrectEffect.SetActive(false);
      _frame.gameObject.SetActive(true);
      if (_bg != null) {
        Destroy(_bg.gameObject);
      }
    }

    public void SwitchThumbnail(bool on) {
      var color = _image.color;
      color.a = on ? 0.0f : 1.0f;
      _frame.gameObject.SetActive(!on);
      _image.color = color;
      _thumb.gameObject.SetActive(on);
    }

    public void SetThumbGlobalPosition(Vector2 position) {
      var thumbRect = _thumb.GetComponent<RectTransform>();
      thumbRect.position = position;
      // The local z is reset after setting the world position so the thumbnail stays in its canvas
      // plane.
      thumbRect.localPosition = new Vector3(thumbRect.localPosition.x, thumbRect.localPosition.y, 0);
    }

    public Vector2 ThumbnailAnchoredPosition {
      get {
        return _thumb.GetRectTransform().anchoredPosition;
      } set {
        var r = _thumb.GetComponent<RectTransform>();
        r.anchoredPosition = value;
        r.localPosition = new Vector3(r.localPosition.x, r.localPosition.y, 0.0f);
      }
    }

    public void ResetThumbnailPosition() {
      _thumb.transform.position = transform.position;
    }

    public void PlayIncorrectEffect() {
      _incorrectEffect.SetActive(true);
      _incorrectEffect.animation.Play();
      _frame.gameObject.SetActive(false);
    }

    public void ToggleActive(bool status) {
      // A part showing its incorrect effect stays fully opaque even when dimmed; needs a
      // CanvasGroup on this object.
      GetComponent<CanvasGroup>().alpha = (status || _incorrectEffect.activeSelf) ? 1.0f : _inactiveAlpha;
    }
  }
}

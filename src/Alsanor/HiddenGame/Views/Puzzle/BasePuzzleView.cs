/*
 * Abstract base for puzzle views. The view hides itself and its background on Start until
 * ShowPuzzle(true), and subclasses build their content in SetupPuzzleView. On finish it disables
 * taps and invokes a callback after a configurable delay. Background helpers either build one
 * Image per configured layer or scale the default background image.
 */
using System;
using UnityEngine;
using Alsanor.HiddenGame.Views.Common;
using System.Collections;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.HOGame;
using System.Collections.Generic;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Puzzle;

namespace Alsanor.HiddenGame.Views.Puzzle {
  public abstract class BasePuzzleView<TPuzzleConfig> : BaseView where TPuzzleConfig : PuzzleConfig {
    [SerializeField]
    private float _completePauseDuration = 2.0f;

    [SerializeField]
    protected Transform BackgroundContainer;

    [SerializeField]
    protected UnityEngine.UI.Image backgroundImage;

    /// <summary>
    /// Read by the background helpers but not assigned in this class; at its default of 0 every
    /// image they scale would shrink to nothing.
    /// </summary>
    protected float scaleFactor;

    protected override void Start() {
      base.Start();
      ShowPuzzle(false);
    }

    public abstract void SetupPuzzleView(TPuzzleConfig config, Dictionary<string, Sprite> sprites, float scaleFactor);

    public virtual void ShowPuzzle(bool status) {
      gameObject.SetActive(status);
      BackgroundContainer.gameObject.SetActive(status);
    }

    public virtual void StartPuzzle() {

    }

    public virtual void ShowFinishedPuzzle(Action callback) {
      TapEnabled = false;

      StartCoroutine(ShowFinishedPuzzleCoroutine(callback));
    }

    private IEnumerator ShowFinishedPuzzleCoroutine(Action callback) {
      // Runs as a coroutine of this object, so deactivating the object before the delay ends stops
      // it and the callback never runs.
      yield return new WaitForSeconds(_completePauseDuration);

      callback.Invoke();
    }

    protected void SetBackground(PuzzleConfig config, Dictionary<string, Sprite> sprites, Transform container = null) {
      if (!config.Backgrounds.IsNullOrEmptyCollection()) {
        var cont = container ?? BackgroundContainer;
        var bgImage = cont.GetComponent<UnityEngine.UI.Image>();

        if (bgImage != null) {
          bgImage.enabled = false;
        }

        foreach (LayerLayout layer in config.Backgrounds) {
          CreateGameObjectAndAttachImage(layer, sprites, cont);
        }
      } else {
        backgroundImage.rectTransform.localScale = Vector3.one * scaleFactor;
      }
    }

    protected Image CreateGameObjectAndAttachImage(LayerLayout layer, Dictionary<string, Sprite> sprites, Transform transform) {
      var go = UnityObjectExtensions.CreateEmptyChildGameObject(transform);
      go.name = layer.Id;

      var image = go.AddComponent<UnityEngine.UI.Image>();
      // The sprite is looked up by layer Id, so a missing key throws. The origin is scaled like
      // the image: origin (100,50) with scale 0.5 lands at (50,25).
      image.sprite = sprites[layer.Id];
      image.SetRealNativeSize();
      image.transform.localScale = Vector3.one * scaleFactor;
      go.transform.localPosition = layer.Origin * scaleFactor;

      return image;
    }

  }
}

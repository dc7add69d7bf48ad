/*
 * Draws one dialogue character in a slot. It shows either the front body with a mood-specific head
 * or the back image, positions each from the character's layout config, and scales uniformly.
 * Awake caches the RectTransform and its starting anchored position, which the group view uses to
 * reset and animate the slot.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using System;
using System.Linq;
using UnityEngine.Assertions;
using Alsanor.HiddenGame.Model.Characters;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player.Setting;

public class CharacterView : View
{
  [SerializeField]
  private Image _head;

  [SerializeField]
  private Image _front;

  [SerializeField]
  private Image _back;

  [NonSerialized]
  public Vector2 StartPosition;

  [NonSerialized]
  public RectTransform RectTransform;

  protected override void Awake()
  {
    base.Awake();
    RectTransform = GetComponent<RectTransform>();
    // Captured once at Awake, so later tweens and resets always return to the slot position set up
    // in the scene.
    StartPosition = RectTransform.anchoredPosition;
  }
  
  public void SetCharacter(Speaker speaker, CharacterData characterData, float scaleFactor)
  {
    // The speaker id becomes the GameObject name, which the group view uses to find this view
    // again.
    name = speaker.Id;
    HideEverything();
    if (!speaker.showBack)
    {
      SetSpriteAndPosition(_front, characterData.FrontSprite, characterData.Config.Front);
      var moodLayout = characterData.Config.MoodLayers.FirstOrDefault(ml => ml.Mood == speaker.Mood);
      // When no mood layer matches, the layout is null and the head keeps its current position.
      SetSpriteAndPosition(_head, characterData.GetSpriteForMood(speaker.Mood), moodLayout != null ? moodLayout.Layout : null);
    }
    else
    {
      SetSpriteAndPosition(_back, characterData.BackSprite, characterData.Config.Back);
    }
    transform.localScale = Vector3.one * scaleFactor;
  }

  private void HideEverything()
  {
    _head.gameObject.SetActive(false);
    _front.gameObject.SetActive(false);
    _back.gameObject.SetActive(false);
  }

  private void SetSpriteAndPosition(Image image, Sprite sprite, LayerLayout layout)
  {
    image.sprite = sprite;
    // Sizes the image to its new sprite before it is placed, so each sprite shows at its own pixel
    // size.
    image.SetNativeSize();
    if (layout != null)
    {
      image.rectTransform.anchoredPosition = layout.Origin;
    }

    image.gameObject.SetActive(true);
  }
}

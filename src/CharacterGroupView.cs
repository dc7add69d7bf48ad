/*
 * Stages dialogue speakers on screen as character views in front-facing and back-facing slot
 * lists. A call to SetSpeakers slides out views whose speaker has left and waits for that tween to
 * finish. It then resets every view, and activates and fills one view for each non-null speaker
 * before invoking the dialogue-start callback. A view is tied to its speaker through its
 * GameObject name, which CharacterView sets to the speaker id and a reset restores to the type
 * name. Callers are told about each slide-out and each new arrival through two optional actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Characters;
using Alsanor.HiddenGame.Model.Player.Setting;
using Object = UnityEngine.Object;

// ReSharper disable TooManyArguments

public class CharacterGroupView : MonoBehaviour
{
  /// <summary>
  /// Speakers below this index form the left group, and the rest form the right group.
  /// </summary>
  private const int MAX_GROUPS = 2;

  public List<CharacterView> characterViews;
  public List<CharacterView> characterViewsBack;

  [SerializeField]
  private float _animationLength = 0.5f;

  public Action OnMovedCharacterOut;
  public Action OnMovedCharacterIn;

  void Awake()
  {
    ResetAllCharacterViews();
  }

  public void SetSpeakers(Speaker[] speakers, CharacterData[] characterDatas, bool isBundledEpisode, bool[] needsAnimation, Action onDialogueStart)
  {
    StartCoroutine(SetCharacterViews(speakers, characterDatas, isBundledEpisode, needsAnimation, onDialogueStart));
  }

  private IEnumerator SetCharacterViews(Speaker[] speakers, CharacterData[] characterDatas, bool isBundled, bool[] needsAnimation, Action onDialogueStart)
  {
    // how many are in each group
    var left = speakers.Take(MAX_GROUPS).Where(s => s != null).Count();
    var right = speakers.Skip(MAX_GROUPS).Where(s => s != null).Count();

    //move out old character views
    var viewMoved = CheckAndMoveOutCharacterViews(speakers);
    if (viewMoved)
    {
      // Waits the same length as the slide-out tween, so the reset below does not cut the
      // departing characters off mid-move.
      yield return new WaitForSeconds(_animationLength);
    }

    // move all existing characters to their initial position
    ResetAllCharacterViews();

    var mainCharacterScaleFactor = AssetFormats.GetCharacterAssetScaleFactor(true);
    var episodeCharacterScaleFactor = AssetFormats.GetCharacterAssetScaleFactor(isBundled);

    for (var i = 0; i < speakers.Length; ++i)
    {
      if (speakers[i] != null)
      {
        var position = i;
        // A group holding fewer than two speakers uses the extra slot 4 (left) or 5 (right)
        // instead of its index. For speakers [A, null, B, C], left is 1 and right is 2, so A goes
        // to slot 4 while B and C keep slots 2 and 3. The slot lists therefore need at least six
        // views.
        if (i < MAX_GROUPS && left < MAX_GROUPS || i >= MAX_GROUPS && right < MAX_GROUPS)
        {
          position = i < MAX_GROUPS ? 4 : 5;
        }

        // Main characters always use the scale factor for true, and everyone else uses the one for
        // the episode's bundled flag.
        var scaleFactor = GameConstants.IsMainCharacter(speakers[i].Id) ? mainCharacterScaleFactor : episodeCharacterScaleFactor;

        // move that character into view at the given position
        SetCharacterPosition(position, speakers[i], characterDatas[i], scaleFactor, needsAnimation[i]);
      }
    }

    onDialogueStart();
  }

  private bool CheckAndMoveOutCharacterViews(Speaker[] newSpeakers)
  {
    return CheckAndMoveCharacterViews(characterViews, newSpeakers) || CheckAndMoveCharacterViews(characterViewsBack, newSpeakers);
  }

  private bool CheckAndMoveCharacterViews(List<CharacterView> views, Speaker[] nextSpeakers)
  {
    var viewMoved = false;
    for (var i = 0; i < views.Count; i++)
    {
      var characterView = views[i];
      if (characterView.gameObject.activeSelf)
      {
        // A view stays on screen only if its name equals one of the next speakers' ids, matched
        // case-sensitively.
        var stillSameSpeaker = Array.Find(nextSpeakers, speaker => speaker != null && speaker.Id == characterView.name) != null;

        if (!stillSameSpeaker)
        {
          MoveCharacterViewOut(characterView);
          viewMoved = true;
        }
      }
    }

    return viewMoved;
  }

  private void MoveCharacterViewOut(CharacterView viewToMove)
  {
    // Characters parented on the left half leave to the left, and the others leave to the right,
    // ending 1000 units from the anchor.
    var moveDirection = viewToMove.transform.parent.localPosition.x < 0 ? -Vector2.right : Vector2.right;
    var moveVector = moveDirection * 1000;
    viewToMove.RectTransform.DOAnchorPos(moveVector, _animationLength);
    if (OnMovedCharacterOut != null)
      OnMovedCharacterOut();
  }

  private void ResetAllCharacterViews()
  {
    characterViews.ForEach(cv => ResetCharacterView(cv));
    characterViewsBack.ForEach(cv => ResetCharacterView(cv));
  }

  private void ResetCharacterView(CharacterView cv)
  {
    if (cv != null && cv.RectTransform)
    {
      cv.RectTransform.anchoredPosition = cv.StartPosition;
      // Resetting the name breaks the link to the old speaker, so a hidden view cannot be matched
      // by id later.
      cv.name = typeof(CharacterView).Name;
      cv.gameObject.SetActive(false);
    }
  }

  public float GetSpeakerXPosition(string speakerId)
  {
    // Here the match ignores case. The result adds the view's start x to its parent's anchored x
    // to give a position in the group's space.
    var view = characterViews.Union(characterViewsBack).FirstOrDefault(cv => cv.name.EqualsIgnoreCase(speakerId));
    return view.StartPosition.x + view.transform.parent.GetComponent<RectTransform>().anchoredPosition.x;
  }

  private void SetCharacterPosition(int position, Speaker speaker, CharacterData characterData, float scaleFactor, bool isNew)
  {
    var views = GetCharacterViews(speaker.showBack);
    var characterView = views[position];
    characterView.gameObject.SetActive(true);
    // Only new front-facing speakers slide in, from 1000 units off their side to their start
    // position over one second. Back-facing views simply appear, though both cases raise
    // OnMovedCharacterIn.
    if (isNew)
    {
      if (!speaker.showBack)
      {
        var moveDirection = characterView.transform.parent.localPosition.x < 0 ? Vector3.left : Vector3.right;
        characterView.RectTransform.anchoredPosition = moveDirection * 1000;
        characterView.RectTransform.DOAnchorPos(characterView.StartPosition, 1);
      }

      if (OnMovedCharacterIn != null)
        OnMovedCharacterIn();
    }

    characterView.SetCharacter(speaker, characterData, scaleFactor);
  }

  private List<CharacterView> GetCharacterViews(bool back)
  {
    return back ? characterViewsBack : characterViews;
  }
}

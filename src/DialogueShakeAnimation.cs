/*
 * Shakes the active character views of a character group, in both its front and back lists, and a
 * background using DOTween position shakes. Play first stops any earlier shake, then builds one
 * tween per object into a shared list. Stop rewinds unfinished tweens to their start positions,
 * kills every tween and empties the list.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Alsanor.HiddenGame.Views.Dialogues;
using System.Collections.Generic;

public class DialogueShakeAnimation : MonoBehaviour
{
    [SerializeField]
    private float duration = 1f;

    [SerializeField]
    private float rangeBackground = 2f;

    [SerializeField]
    private float rangeCharacter = 200f;

    [SerializeField]
    private float multiplyDurationIfFirstLine = 1.5f;

    [SerializeField]
    private Transform _background;

    [SerializeField]
    private CharacterGroupView _characterGroupView;

    /// <summary>
    /// Stores current [Tweener] that is in action so it can be finished if AnimationStop is called
    /// </summary>
    private List<Tweener> _runningTweens = new List<Tweener>();

    /// <summary>
    /// True only while AnimationRoutine is creating tweens; StopAnimationRoutine waits one frame
    /// when it finds it set.
    /// </summary>
    private bool _running;

    public void Play(bool firstLine)
    {
        // Rewinds and removes the previous shake's tweens before new ones are added to the same
        // list.
        Stop();
        StartCoroutine(AnimationRoutine(firstLine));
    }

    public void Stop()
    {
        StartCoroutine(StopAnimationRoutine());
    }

    private IEnumerator AnimationRoutine(bool firstLine)
    {
        _running = true;

        // duration is scaled for this shake only and restored once the tweens are created.
        float baseDuration = duration;
        // ShakeObj reads duration as each tween is created. With the defaults, a first line shakes
        // for 1 × 1.5 = 1.5 seconds and later lines shake for 1 second.
        duration *= firstLine ? multiplyDurationIfFirstLine : 1f;

        foreach (var characterView in _characterGroupView.characterViews)
        {
            if (characterView.gameObject.activeInHierarchy)
                _runningTweens.Add(ShakeObj(characterView.transform.GetComponent<RectTransform>(), rangeCharacter));
        }

        foreach (var characterView in _characterGroupView.characterViewsBack)
        {
            if(characterView.gameObject.activeInHierarchy)
                _runningTweens.Add(ShakeObj(characterView.transform.GetComponent<RectTransform>(), rangeCharacter));
        }

        _runningTweens.Add(ShakeObj(_background.transform.GetComponent<RectTransform>(), rangeBackground));
        duration = baseDuration;
        _running = false;
        yield return null;
    }

    private IEnumerator StopAnimationRoutine()
    {
        if (_running)
        {
            _running = false;
            yield return null;
        }

        foreach (var tween in _runningTweens)
        {
            // Rewinding puts the object back at its starting position before the tween is killed.
            if (!tween.IsComplete())
                tween.Rewind(true);
            tween.Kill();
        }

        _runningTweens.Clear();

    }

    private Tweener ShakeObj(RectTransform rect, float range)
    {
        // Strength is the given range, with vibrato 50 and randomness 50 degrees.
        return rect.DOShakePosition(duration, range, 50, 50f);
    }

    private void HandleTweenCompleted(RectTransform view, Vector2 pos)
    {
        view.anchoredPosition = pos;
    }

    private void HandleBackgroundTweenCompleted(RectTransform view, Vector2 pos)
    {
        view.anchoredPosition = pos;
    }
}

/*
 * Plays a reward sequence on a row of ExtraRewardImage slots. Play fills the first slots with
 * sprites and targets, destroys the parents of any surplus slots, shifts the panel one width right
 * of its current anchored position, stores the callbacks and starts AnimationRoutine. The routine
 * can slide the panel in, starts each slot's animation, waits for them, then slides in again.
 * SkipAnimation sets a flag that both Play and the routine check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class EndRoundRewardAnimation : MonoBehaviour
{
    [SerializeField]
    private List<ExtraRewardImage> _extraRewards;

    [SerializeField]
    private float _slotTweenDuration = 0.5f;

    [SerializeField]
    private float _delay;

    private Vector2 _rewardSlotOpenPosition;

    private bool _skipAnimations;

    /// <summary>
    /// Receives the index that a slot reports when its animation starts.
    /// </summary>
    private Action<int> _animationStartCallback;

    /// <summary>
    /// Receives the target of the slot at the reported index once that slot's animation finishes.
    /// </summary>
    private Action<LabelSprite> _animationEndCallback;

    private void Awake()
    {
        for (int i = 0; i < _extraRewards.Count; i++)
        {
            _extraRewards[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Inserting at the front makes the new image slot 0, so Play fills it first.
    /// </summary>
    public void AddRewardImage(ExtraRewardImage image)
    {
        _extraRewards.Insert(0, image);
    }

    IEnumerator AnimationRoutine(int rewards, bool showRewardFirst, Action<int> startCallback = null, Action<LabelSprite> endCallback = null)
    {
        RectTransform rectTransform = GetComponent<RectTransform>();
        Tweener tweener = null;
        List<Coroutine> routines;

        if (showRewardFirst)
        {
            tweener = rectTransform.DOAnchorPosX(_rewardSlotOpenPosition.x, _slotTweenDuration);
        }

        routines = new List<Coroutine>();

        for (int i = 0; i < rewards; i++)
        {
            // There is no pause before the first reward, and SkipAnimation sets the delay to zero.
            if (_delay > 0f && i > 0)
            {
                yield return new WaitForSeconds(_delay);
            }

            // With 3 rewards and showRewardFirst, slots 2, 1 and 0 animate in that order, but each
            // is given the loop index i (0, 1, 2) that the callbacks receive.
            Coroutine routine = _extraRewards[showRewardFirst ? rewards - 1 - i : i].AnimateRoutine(i, 0f, false, StartedRewardAnimation, FinishedRewardAnimation);

            routines.Add(routine);
        }

        // wait for end of scorerewardanimation, skipanimation seems to leave animator in limbo so end it here manually in that case
        for (int i = 0; i < routines.Count && !_skipAnimations; i++)
        {
            // The skip flag is checked again before each wait, so a skip during playback stops the
            // waiting once the current routine ends.
            yield return routines[i];
        }

        if (_skipAnimations)
        {
            for (int i = 0; i < rewards; i++)
            {
                _extraRewards[i].SkipAnimation();
            }
        }

        if (showRewardFirst)
        {
            // The slot is moved back one width to the right of the open position and the last
            // image is hidden before a new slide-in tween, as the first one is killed once complete.
            rectTransform.anchoredPosition = new Vector2(_rewardSlotOpenPosition.x + rectTransform.rect.width, _rewardSlotOpenPosition.y);
            _extraRewards[rewards - 1].image.enabled = false;

            tweener = rectTransform.DOAnchorPosX(_rewardSlotOpenPosition.x, _slotTweenDuration);
            yield return tweener.WaitForCompletion();
        }

        if (endCallback != null)
        {
            endCallback(null);
        }
    }

    public Coroutine Play(List<KeyValuePair<LabelSprite, Sprite>> rewards, bool showRewardFirst, Action<int> startCallback = null, Action<LabelSprite> endCallback = null)
    {
        // For example, 5 rewards with 3 slots gives 3, and the extra rewards are dropped.
        int rewardCount = Mathf.Min(rewards.Count, _extraRewards.Count);

        for (int i = 0; i < rewardCount; i++)
        {
            _extraRewards[i].gameObject.SetActive(true);
            _extraRewards[i].image.sprite = rewards[i].Value ?? _extraRewards[i].image.sprite;
            _extraRewards[i].target = rewards[i].Key;
        }

        // Going from the end keeps the RemoveAt indices valid. Each slot's parent object is
        // destroyed, so every image needs a parent.
        for (int i = _extraRewards.Count - 1; i >= rewardCount; i--)
        {
            Destroy(_extraRewards[i].transform.parent.gameObject);
            _extraRewards.RemoveAt(i);
        }

        // A skip requested before Play also applies to the slots that were just activated.
        if (_skipAnimations)
        {
            SkipAnimation();
        }

        RectTransform rectTransform = GetComponent<RectTransform>();
        // The current position is taken as the open position before the shift, so Play must be
        // called while the panel sits where it should end.
        _rewardSlotOpenPosition = rectTransform.anchoredPosition;
        Vector2 pos = _rewardSlotOpenPosition;
        pos.x += rectTransform.rect.width;
        rectTransform.anchoredPosition = pos;

        _animationStartCallback = startCallback;
        _animationEndCallback = endCallback;
        return StartCoroutine(AnimationRoutine(rewardCount, showRewardFirst));
    }

    public void SkipAnimation()
    {
        _skipAnimations = true;
        _delay = 0f;
        foreach (ExtraRewardImage rr in _extraRewards.Where(rr => rr.gameObject.activeSelf))
        {
            rr.SkipAnimation();
        }
    }

    private void StartedRewardAnimation(int index)
    {
        if (_animationStartCallback != null)
        {
            _animationStartCallback(index);
        }
    }

    private void FinishedRewardAnimation(int index)
    {
        if (_animationEndCallback != null)
        {
            _animationEndCallback(_extraRewards[index].target);
        }
    }
}

/*
 * Runs a horizontal strip of reward placeholders that slides in when a reward opens it and slides
 * out once every handed-out slot holds its image. Setup builds one placeholder per reward and
 * parks the strip. Three counters track slots handed out, opens outstanding and images placed.
 * Widening, opening, closing and reparenting go through coroutines that poll the DOTween tweeners
 * so these steps do not overlap.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.HOScene {
public class HORandomRewardSlotView : MonoBehaviour
{
    public RectTransform RewardPlaceholder;
    public float TweenDuration = 1;

    private List<RectTransform> _rewardPlaceholders;
    private RectTransform _rectTransform;

    private int _filledSlots;
    private int _openSlots;
    private int _imagesAdded;
    private Vector2 _openPosition;
    private Vector2 _slotPositionOffset;
    private float _elementWidth;

    private Tweener _expandTweener;
    private Tweener _openTweener;
    private Tweener _closeTweener;

    public void Setup(int rewardCount)
    {
        if(rewardCount == 0)
        {
            // A zero count removes the whole strip, and the rest of Setup is skipped.
            Destroy(gameObject);
            return;
        }
        _rectTransform              = GetComponent<RectTransform>();

        HorizontalLayoutGroup layoutGroup = GetComponent<HorizontalLayoutGroup>();
        float elementWidth = RewardPlaceholder.GetComponent<LayoutElement>().minWidth;
        _openPosition = _rectTransform.anchoredPosition;

        // The parked x is one element width plus both paddings plus the spacing between
        // rewardCount elements: width 100, paddings 10 and 10, spacing 5 and three rewards give
        // 130.
        _rectTransform.anchoredPosition = new Vector2(elementWidth + 
                                                      layoutGroup.padding.left + layoutGroup.padding.right + 
                                                      (rewardCount - 1) * layoutGroup.spacing, 
                                                      _openPosition.y);

        _slotPositionOffset         = _openPosition;
        // The offset is the centre of the rightmost element when open: open x 0, right padding 10
        // and width 100 give -60.
        _slotPositionOffset.x       -=  (layoutGroup.padding.right + elementWidth / 2);

        _elementWidth               = elementWidth + layoutGroup.spacing;

        _rewardPlaceholders         = new List<RectTransform> { RewardPlaceholder };
        for(int i = 0; i < rewardCount - 1; ++i)
        {
            GameObject slot         = (GameObject) Instantiate(RewardPlaceholder.gameObject);
            RectTransform slotRect  = slot.GetComponent<RectTransform>();
            slotRect.SetParent(_rectTransform);
            slotRect.localScale     = Vector3.one;
            // Clones start collapsed and are widened only when a later reward needs them.
            slot.GetComponent<LayoutElement>().minWidth = 0.0f;
            // Inserting at 1 keeps the original at index 0. Because the original then becomes the
            // last sibling, index 0 is the rightmost element and each higher index sits one step
            // further left.
            _rewardPlaceholders.Insert(1, slotRect);
        }

        RewardPlaceholder.SetAsLastSibling();
    }


    public Vector2 GetTargetPositionForSlot()
    {
        Vector2 result = _slotPositionOffset;
        // Each filled slot moves the target one element plus spacing to the left: with the numbers
        // above, -60, then -165, then -270.
        result.x -= (_filledSlots * _elementWidth);

        _filledSlots++;

        if(_filledSlots > 1)
        {
            // While the strip is idle, the next placeholder is widened at once and the strip jumps
            // to its sizeDelta width. During an open or close the widening is tweened instead.
            if(_openSlots == 0 && !IsActiveTweener(_closeTweener))
            {
                _rewardPlaceholders[_filledSlots - 1].GetComponent<LayoutElement>().minWidth = RewardPlaceholder.sizeDelta.x;

                Vector2 anchoredPosition = _rectTransform.anchoredPosition;
                anchoredPosition.x = _rectTransform.sizeDelta.x;
                _rectTransform.anchoredPosition = anchoredPosition;
            }
            else
            {
                StartCoroutine(ExpandSlotCoroutine(_filledSlots - 1));
            }
        }
        return result;
    }

    public void OpenSlot()
    {
        ++_openSlots;

        // Only the first open of an overlapping run kills a running close (without completing it)
        // and slides the strip to its open position.
        if(_openSlots == 1)
        {
            if(IsActiveTweener(_closeTweener))
                _closeTweener.Kill(false);

            _openTweener = _rectTransform.DOAnchorPos(_openPosition, TweenDuration);
        }

    }

    public void CloseSlot()
    {
        --_openSlots;
        if(_openSlots == 0)
        {
            StartCoroutine(CloseSlotCoroutine());
        }
    }

    public void AddImage(RectTransform image)
    {
        StartCoroutine(AddImageCoroutine(image));
    }

    IEnumerator ExpandSlotCoroutine(int slotId)
    {
        // Waits for the previous widening so placeholders grow one after another.
        while(IsActiveTweener(_expandTweener))
            yield return null;

        _expandTweener          = _rewardPlaceholders[slotId].GetComponent<LayoutElement>().DOMinSize(RewardPlaceholder.sizeDelta, TweenDuration);

    }
    IEnumerator CloseSlotCoroutine()
    {
        // Closing waits until every handed-out slot has its image and the open slide is done.
        while(_imagesAdded != _filledSlots || IsActiveTweener(_openTweener))
            yield return null;

        _closeTweener = _rectTransform.DOAnchorPos(new Vector2(_rectTransform.rect.width, _openPosition.y), TweenDuration);
    }

    IEnumerator AddImageCoroutine(RectTransform image)
    {
        while(IsActiveTweener(_openTweener) || IsActiveTweener(_expandTweener))
        {
            yield return null;
        }

        // Images fill placeholders in the order the AddImage calls finish waiting, starting at
        // index 0 and moving left.
        image.SetParent(_rewardPlaceholders[_imagesAdded]); 
        
        _imagesAdded++;
    }

    private bool IsActiveTweener(Tweener tweener)
    {
        return tweener != null && tweener.IsPlaying();
    }
}
}

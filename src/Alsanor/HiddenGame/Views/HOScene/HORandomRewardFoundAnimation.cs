/*
 * Animates one random reward. Setup places it at the found sprite position. PlayAnimation drops it
 * left or right with a clip, then flies it to the next slot of a HORandomRewardSlotView while a
 * matching move clip plays. It hands its RectTransform to the slot, waits stayDuration and lets
 * the slot close. Each run uses the slot in the order GetTargetPositionForSlot, OpenSlot,
 * AddImage, CloseSlot, pairing one open with one close.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.HOScene {
public class HORandomRewardFoundAnimation : MonoBehaviour {
    public ParticleSystem Particles;
    public AnimationClip DropLeftAnimation;
    public AnimationClip DropRightAnimation;
    public AnimationClip MoveFromLeftAnitmation;
    public AnimationClip MoveFromRightAnitmation;

    public float tweenDuration = 1;
	private float stayDuration = 2;

	private void Start()
	{
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	public void Setup(HOItemFoundAnimationInfo info)
    {
        transform.localScale = Vector3.one;
        gameObject.SetActive(true);

        RectTransform rect              = GetComponent<RectTransform>();
        Vector3 position                = info.spritePosition;
        position.z                      = rect.position.z;
        rect.anchoredPosition           = position;
    }

    public void PlayAnimation(GameObject randomRewardSlot, bool dropLeft)
    {
        StartCoroutine(AnimationRoutine(randomRewardSlot, dropLeft));
    }

    private IEnumerator AnimationRoutine(GameObject randomRewardSlot, bool dropLeft)
    {
        // Last sibling draws above the other children of the same parent.
        transform.SetAsLastSibling();

        if(Particles)
        {
            Particles.Play( true );
        }

        animation.clip = dropLeft ? DropLeftAnimation : DropRightAnimation;
        animation.Play();

        while(animation.isPlaying)
        {
            yield return null;
        }

		HORandomRewardSlotView slot   = randomRewardSlot.GetComponent<HORandomRewardSlotView>();
		// Each call reserves the next slot, so it is made once per reward.
		Vector2 targetPosition  = slot.GetTargetPositionForSlot();
		
		RectTransform rect 		= GetComponent<RectTransform>();

		slot.OpenSlot();

		Tweener tween 			= rect.DOAnchorPos(targetPosition, tweenDuration);
		animation.clip 			= dropLeft ? MoveFromLeftAnitmation : MoveFromRightAnitmation;
        var state = animation[animation.clip.name];
        // Scales the clip to last as long as the tween: a 0.5 s clip with a 1 s tween gets speed
        // 0.5.
        state.speed = state.length / tweenDuration;
        animation.Rewind();
        animation.Play();
		yield return tween.WaitForCompletion();

		// The slot reparents the image only after its own open and widen tweens finish.
		slot.AddImage(rect);

        yield return new WaitForSeconds(stayDuration);

		slot.CloseSlot();
	}
}
}

/*
 * Flies a reward image from where it is to the image of its target LabelSprite, growing or
 * shrinking it to the target's size as it goes, and then hides itself. AnimateRoutine starts the
 * sequence and Update moves the image each frame while the clip plays. SkipAnimation cuts the
 * delay short, stops the per-frame moving and leaves out the start and end callbacks.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class ExtraRewardImage : MonoBehaviour
{
	[NonSerialized]
	public LabelSprite target;
	public Image image;
	public CanvasGroup canvasGroup;

	[HideInInspector]
	public Vector3 normalizedMovingPosition = Vector3.zero;

	Vector3 startPos;
	Vector3 targetPos;
	Vector3 delta;

	Vector2 startSize;
	Vector2 deltaSize;

	bool _playAnimation;
	bool _skipAnimations;
#region MonoBehaviour

	void Update()
	{
		if ( _playAnimation && !_skipAnimations )
		{
			// For example, a delta of (100, 200, 50) and a progress of (0.5, 0.5, 0) places the
			// image at start + (50, 100, 0).
			transform.position = startPos + new Vector3(delta.x * normalizedMovingPosition.x, delta.y * normalizedMovingPosition.y, delta.z * normalizedMovingPosition.z);
			// The size follows the clip's normalized time instead of normalizedMovingPosition.
			image.rectTransform.sizeDelta = startSize + deltaSize * animation[animation.clip.name].normalizedTime;
		}
	}
#endregion

	public Coroutine AnimateRoutine(int rewardNumber, float delay, bool showRewardAfter = false, Action<int> startCallback = null, Action<int> endCallback = null)
	{
		return StartCoroutine (Animate(rewardNumber, delay, showRewardAfter, startCallback, endCallback));
	}

	IEnumerator Animate(int rewardNumber, float delay, bool showRewardAfter, Action<int> startCallback, Action<int> endCallback)
	{
		float waited = 0.0f;

		while ( waited < delay && !_skipAnimations )
		{
			yield return null;
			waited += Time.deltaTime;
		}

		// Start and target are taken only after the delay, so a target that moves later is not
		// followed.
		startPos = transform.position;
		targetPos = target.Image.transform.position;
		delta = targetPos - startPos;

		startSize = image.rectTransform.sizeDelta;
		deltaSize = target.Image.rectTransform.sizeDelta - startSize;

		_playAnimation = true;

		if ( startCallback != null && !_skipAnimations )
		{
			startCallback(rewardNumber);
		}

		yield return StartCoroutine(animation.PlayAnimationRoutine(animation.clip, true, () => {
			return _skipAnimations;
		}));
		_playAnimation = false;
		// Reparented next to the target image once the flight ends, even if the animation was
		// skipped.
		transform.SetParent(target.Image.rectTransform.parent);

		if ( endCallback != null && !_skipAnimations )
		{
			endCallback(rewardNumber);
		}

		// Optionally plays the target image's clip and then its label's clip before this object is
		// turned off.
		if ( showRewardAfter )
		{
			yield return StartCoroutine(target.Image.animation.PlayAnimationRoutine(target.Image.animation.clip, true, () => {
				return true;
			}));
			yield return StartCoroutine(target.Label.animation.PlayAnimationRoutine(target.Label.animation.clip, true, () => {
				return _skipAnimations;
			}));
		}
		
		gameObject.SetActive(false);
	}

	public void SkipAnimation()
	{
		_skipAnimations = true;
	}
}

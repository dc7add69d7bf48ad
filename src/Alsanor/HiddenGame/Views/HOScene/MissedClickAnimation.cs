/*
 * Plays a one-shot feedback effect at a screen position, combining a legacy Animation with a
 * particle system, and hides its object again once both have finished.
 */
using UnityEngine;
using System.Collections;

namespace Alsanor.HiddenGame.Views.HOScene
{
    public class MissedClickAnimation : MonoBehaviour
    {
        public ParticleSystem particles;

        public void PlayAnimation(Vector2 position)
        {
            // A call while the effect is still running stops it first, so it restarts at the new
            // position.
            if (gameObject.activeSelf)
            {
                StopAnimation();
            }
            gameObject.SetActive(true);
            StartCoroutine(AnimationRoutine(position));
        }

        IEnumerator AnimationRoutine(Vector2 position)
        {
            RectTransform rectTrans = GetComponent<RectTransform>();
            Vector3 pos = position;
            // Keeps the current depth and moves only x and y.
            pos.z = rectTrans.position.z;
            rectTrans.position = pos;
            animation.Play();
            particles.Play(true);

            // Waits for whichever of the two effects lasts longer.
            while (particles.isPlaying || animation.isPlaying)
            {
                yield return null;
            }

            StopAnimation();
        }

        void StopAnimation()
        {
            particles.Stop();
            animation.Stop();
            gameObject.SetActive(false);
        }
    }
}

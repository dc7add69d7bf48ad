/*
 * Keeps the HUD row of fingerprint slot icons and slides it in or out. Setup creates one icon per
 * fingerprint. GetFingerprintIcon hands them out left to right as fingerprints are taken.
 * ToggleHUD plays the HUD's animation clip forward to show the row or backward to hide it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class TakeFingerprintsPuzzleHUDView : MonoBehaviour
    {
        [SerializeField] private GameObject FingerprintIcon;

        private List<GameObject> _icons;

        public void SetupFingerprintIcons(int amount)
        {
            _icons = new List<GameObject>();
            // The serialized icon is used as the first slot, and amount-1 clones are added. So 3
            // gives the original plus 2 copies, and 0 or less still leaves the original.
            _icons.Add(FingerprintIcon);

            for (var i = 0; i < amount - 1; i++)
            {
                var currentIcon = (GameObject) Instantiate(FingerprintIcon);
                currentIcon.transform.SetParent(transform);
                _icons.Add(currentIcon);
            }
        }

        public GameObject GetFingerprintIcon()
        {
            GameObject returnValue = null;

            // Returns null before setup or once every icon has been handed out. Each icon is
            // removed from the list, so it is given out only once.
            if (_icons != null && _icons.Count > 0)
            {
                returnValue = _icons[0];
                _icons.RemoveAt(0);
            }
            return returnValue;
        }

        public void ToggleHUD(bool status)
        {
            // The object is activated first because Unity cannot start a coroutine on an inactive
            // GameObject. Stopping earlier coroutines cancels any toggle still in progress.
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(HudAnimationCoroutine(status));
        }

        private IEnumerator HudAnimationCoroutine(bool status)
        {
            // Hiding runs the same clip at speed -1 from its end, so it plays the show motion in
            // reverse. The row is deactivated only after that reverse playback stops.
            animation[animation.clip.name].speed = status ? 1 : -1;
            animation[animation.clip.name].normalizedTime = status ? 0 : 1;
            animation.Play();
            while (animation.isPlaying)
            {
                yield return null;
            }
            if (!status)
            {
                gameObject.SetActive(false);
            }
        }
    }
}

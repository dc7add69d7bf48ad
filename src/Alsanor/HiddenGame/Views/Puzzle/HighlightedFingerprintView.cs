/*
 * Shows the press-and-hold overlay for one revealed fingerprint. While the pointer is held down,
 * or while ForceFilling is set, Update advances a radial progress bar. Releasing drains it at the
 * same rate. A full bar finishes the fingerprint: FingerprintTaken fires and the effects swap. The
 * owner can then call AnimateFingerprintTaken, which shrinks the overlay while moving it to a
 * destination. When that tween completes, FingerprintTakenAnimationFinished fires and the overlay
 * hides.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class HighlightedFingerprintView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private Image _imageFingerprint;
        [SerializeField]
        private GameObject _highlightEffect;
        [SerializeField]
        private GameObject _fillEffect;
        [SerializeField]
        private GameObject _fingerprintTakenEffect;
        [SerializeField]
        private Image _progressBar;

        /// <summary>
        /// Set by pointer down and cleared by pointer up. Once _finished is set, Update stops
        /// changing the bar.
        /// </summary>
        private bool _filling;
        private bool _finished;
        public float StartFillAmount = 0.1f;
        public float FillTime = 2.0f;
        public float FingerprintTakenAnimationTime = 1.0f;
        public float FingerprintTakenAnimationEndScale = 0.4f;

        /// <summary>
        /// Both events start with an empty handler, so raising them without subscribers cannot hit
        /// a null delegate.
        /// </summary>
        public event Action FingerprintTaken = () => { };
        public event Action FingerprintTakenAnimationFinished = () => { };

        public bool Taken
        {
            get { return _finished; }
        }

        public bool ForceFilling { get; set; }
        public bool BlockInput { get; set; }

        public void SetFingerprintImage(Image image)
        {
            // The overlay stays hidden, so its Update does not run, until Show is called. Copying
            // the sprite and anchored position lays it exactly over the fingerprint image.
            gameObject.SetActive(false);
            _imageFingerprint.sprite = image.sprite;
            var rectTransform = GetComponent<RectTransform>();
            rectTransform.anchoredPosition = image.rectTransform.anchoredPosition;
        }

        public void Show()
        {
            // The bar is reset before activation so the first frame starts empty. Idle frames then
            // keep the highlight effect on through Unfill.
            _progressBar.fillAmount = 0;
            gameObject.SetActive(true);
        }

        public void AnimateFingerprintTaken(Vector3 destination)
        {
            StartCoroutine(FingerprintTakenAnimationCoroutine(destination));
        }

        void Update()
        {
            if (_finished)
            {
                return;
            }

            // ForceFilling fills the bar without any pointer input, and it also ignores
            // BlockInput.
            if (_filling || ForceFilling)
            {
                Fill(Time.deltaTime);
            }
            else
            {
                Unfill(Time.deltaTime);
            }
        }

        private void Fill(float deltaTime)
        {
            // The fill effect being off marks a fresh press. The bar jumps to StartFillAmount and
            // then climbs 1/FillTime per second. With the defaults 0.1 and 2.0, filling takes 0.05
            // s less than 2 s of holding, since the remaining 0.9 fills at 0.5 per second.
            if (!_fillEffect.activeSelf)
            {
                _progressBar.fillAmount = StartFillAmount;
                ToggleFillEffect(true);
            }
            else
            {
                _progressBar.fillAmount += deltaTime / FillTime;
            }

            if (_progressBar.fillAmount >= 1.0f)
            {
                FinishFilling();
            }
        }

        private void Unfill(float deltaTime)
        {
            _progressBar.fillAmount -= deltaTime / FillTime;

            // When the bar is drained, the effects switch back to the highlight. The next press
            // then restarts from StartFillAmount rather than from zero.
            if (_progressBar.fillAmount <= 0)
            {
                ToggleFillEffect(false);
            }
        }

        private void ToggleFillEffect(bool status)
        {
            _highlightEffect.SetActive(!status);
            _fillEffect.SetActive(status);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!BlockInput)
            {
                _filling = true;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _filling = false;
        }

        private void FinishFilling()
        {
            // _finished is set before the event fires, so Update never fills again even if a
            // handler takes a while.
            _finished = true;
            FingerprintTaken();
            _highlightEffect.SetActive(false);
            _fillEffect.SetActive(false);
            _fingerprintTakenEffect.SetActive(true);
        }

        private IEnumerator FingerprintTakenAnimationCoroutine(Vector3 destination)
        {
            var rectTransform = GetComponent<RectTransform>();
            // The scale and move tweens share the same duration, so they end together. Only the
            // move tween is awaited.
            rectTransform.DOScale(Vector3.one * FingerprintTakenAnimationEndScale, FingerprintTakenAnimationTime);
            var tween = rectTransform.DOMove(destination, FingerprintTakenAnimationTime);
            AlsanorDebug.LogWarning(new object[] {rectTransform.position, destination});
            yield return tween.WaitForCompletion();
            FingerprintTakenAnimationFinished();
            gameObject.SetActive(false);
        }
    }
}

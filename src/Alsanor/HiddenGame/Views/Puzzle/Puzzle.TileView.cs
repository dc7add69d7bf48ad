/*
 * Controls one tile of a rotating-tiles puzzle, with separate show, rotate and idle animations for
 * the SecondSight, Mechanism and FindPath styles chosen by ViewType. SetImage places the tile from
 * its layout and hides it until Show. _rotation counts quarter turns, and the tile is Matching
 * when it is 0; each Rotate adds a -90 degree turn to the image and one to the count, modulo 4.
 * _active is cleared while an animation runs, and OnPointerDown raises onPointerDown only when it
 * is set, so taps during a rotation are ignored.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.EventSystems;
using System;

namespace Alsanor.HiddenGame.Views.Puzzle
{
    public class TileView : MonoBehaviour, IPointerDownHandler
    {
        private const int ROTATE_BY = -90;
        /// <summary>
        /// Length of one rotation tween, or of one fade in FindPath.
        /// </summary>
        private float _rotationTime = 0.15f;

        [SerializeField] private Image _tileImage;

        [SerializeField] private AnimationClip _showTileAnimationSecondSight;

        [SerializeField] private AnimationClip _showTileAnimationFindPath;

        [SerializeField] private AnimationClip _rotateTileEffectAnimationSecondSight;

        [SerializeField] private AnimationClip _rotateTileEffectAnimationFindPath;

        [SerializeField] private AnimationClip _matchEffectAnimationSecondSight;
        [SerializeField] private AnimationClip _matchEffectAnimationMechanism;

        [SerializeField] private AnimationClip _idleEffectAnimationSecondSight;
        [SerializeField] private AnimationClip _idleEffectAnimationMechanism;

        [SerializeField] private GameObject _glowEffect;

        public RotatingTilesPuzzleView.RotatingTilesPuzzleViewType ViewType;

        private bool _active;

        /// <summary>
        /// Quarter turns away from the solved orientation; Rotate keeps it in 0 to 3.
        /// </summary>
        private int _rotation;

        private RectTransform _rectTransform;

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event Action onPointerDown = delegate {};

        public RectTransform RectTransform
        {
            get
            {
                if(_rectTransform == null) _rectTransform = GetComponent<RectTransform>();
                return _rectTransform;
            }
        }

        public bool Active
        {
            get { return _active; }
        }

        public bool Matching
        {
            get { return _rotation == 0; }
        }

        public void SetImage(LayerLayout layer, Dictionary<string, Sprite> sprites, float scaleFactor)
        {
            name = layer.Id;
            _tileImage.sprite = sprites[layer.Id];
            var rectTransform = RectTransform;
            // Size and position come from the sprite's pixel rect and the layout origin, both
            // multiplied by scaleFactor.
            rectTransform.sizeDelta = new Vector2(_tileImage.sprite.rect.width, _tileImage.sprite.rect.height) * scaleFactor;
            rectTransform.localPosition = layer.Origin * scaleFactor;
            // Hidden until Show; _active is set here and the Mechanism style's Show leaves it, so
            // such tiles accept taps at once.
            gameObject.SetActive(false);
            _tileImage.color = Color.white;
            _active = true;
        }

        public void SetRotation(int rotation)
        {
            _rotation = rotation;
            // Resets before rotating so the angle is absolute; e.g. rotation 3 gives -270 degrees.
            _tileImage.rectTransform.localEulerAngles = Vector3.zero;
            _tileImage.rectTransform.Rotate(0, 0, ROTATE_BY * rotation);
        }

        public void Show()
        {
            gameObject.SetActive(true);

            switch(ViewType)
            {
                case RotatingTilesPuzzleView.RotatingTilesPuzzleViewType.SecondSight:
                    StartCoroutine(ShowScondSightCoroutine());
                    break;
                case RotatingTilesPuzzleView.RotatingTilesPuzzleViewType.Mechanism:
                    ShowMechanism();
                    break;
                case RotatingTilesPuzzleView.RotatingTilesPuzzleViewType.FindPath:
                    StartCoroutine(ShowFindPathCoroutine());
                    break;
            }
        }

        /// <summary>
        /// Each style turns the image one more quarter turn and keeps _active false until its
        /// animations end.
        /// </summary>
        public void Rotate()
        {
            switch(ViewType)
            {
                case RotatingTilesPuzzleView.RotatingTilesPuzzleViewType.SecondSight:
                    StartCoroutine(RotateSecondSightCoroutine());
                    break;
                case RotatingTilesPuzzleView.RotatingTilesPuzzleViewType.Mechanism:
                    StartCoroutine(RotateMechanismCoroutine());
                    break;
                case RotatingTilesPuzzleView.RotatingTilesPuzzleViewType.FindPath:
                    StartCoroutine(RotateFindPathCoroutine());
                    break;
            }
        }

        #region Show animations

        private IEnumerator ShowScondSightCoroutine()
        {
            _active = false;
            _glowEffect.SetActive (true);
            // Uses the legacy Animation component; the coroutine polls each frame until the clip
            // stops.
            animation.Play(_showTileAnimationSecondSight.name);
            while(animation.IsPlaying(_showTileAnimationSecondSight.name)) yield return null;
            _active = true;
            StartIdleSecondSight();
        }

        private void ShowMechanism()
        {
            StartIdleMechanism();
        }

        private IEnumerator ShowFindPathCoroutine()
        {
            _active = false;
            animation.Play(_showTileAnimationFindPath.name);
            while(animation.IsPlaying(_showTileAnimationFindPath.name)) yield return null;
            _active = true;
        }

        #endregion

        #region Rotate animations

        private IEnumerator RotateSecondSightCoroutine()
        {
            _active = false;

            // Drawn above its siblings while turning, and moved back to first sibling if it then
            // matches.
            RectTransform.SetAsLastSibling();
            var newRotation = _tileImage.rectTransform.localEulerAngles;
            newRotation.z += ROTATE_BY;
            // Counts the new quarter turn; e.g. from 3 it wraps to 0, making Matching true.
            _rotation = ++_rotation % 4;

            TweenerCore<Vector3, Vector3, VectorOptions> tween = DOTween.To(
                () => _tileImage.rectTransform.localEulerAngles,
                x => _tileImage.rectTransform.localEulerAngles = x,
                newRotation,
                _rotationTime);

            // Speeds the effect clip so it lasts the rotation time; e.g. a 0.6-second clip plays
            // at 4x over 0.15 seconds.
            animation[_rotateTileEffectAnimationSecondSight.name].speed =
                _rotateTileEffectAnimationSecondSight.length / _rotationTime;
            animation.Blend(_rotateTileEffectAnimationSecondSight.name, 1f, 0f);

            // Idle effects stop as soon as the turn is known to match, before the tween finishes.
            if (Matching) StopIdleSecondSight();

            yield return tween.WaitForCompletion();
            // Sets the target angle directly so the stored angle equals it exactly after the
            // tween.
            _tileImage.rectTransform.localEulerAngles = newRotation;

            // A matching tile plays the match effect and stays without idle animation; otherwise
            // idle resumes.
            if (Matching)
            {
                RectTransform.SetAsFirstSibling();

                animation.Blend(_matchEffectAnimationSecondSight.name, 1f, 0f);
                while(animation.IsPlaying(_matchEffectAnimationSecondSight.name)) yield return null;
            }
            else
            {

                StartIdleSecondSight();
            }

            _active = true;
        }

        /// <summary>
        /// Same turn as SecondSight but without sibling reordering or a rotate effect clip.
        /// </summary>
        private IEnumerator RotateMechanismCoroutine()
        {
            _active = false;

            var newRotation = _tileImage.rectTransform.localEulerAngles;
            newRotation.z += ROTATE_BY;
            _rotation = ++_rotation % 4;

            TweenerCore<Vector3, Vector3, VectorOptions> tween = DOTween.To(
                () => _tileImage.rectTransform.localEulerAngles,
                x => _tileImage.rectTransform.localEulerAngles = x,
                newRotation,
                _rotationTime);

            if(Matching) StopIdleMechanism();

            yield return tween.WaitForCompletion();
            _tileImage.rectTransform.localEulerAngles = newRotation;

            if (Matching)
            {
                animation.Blend(_matchEffectAnimationMechanism.name, 1f, 0f);
                while(animation.IsPlaying(_matchEffectAnimationMechanism.name)) yield return null;
            }
            else
            {
                StartIdleMechanism();
            }

            _active = true;
        }

        private IEnumerator RotateFindPathCoroutine()
        {
            _active = false;

            var newRotation = _tileImage.rectTransform.localEulerAngles;
            newRotation.z += ROTATE_BY;
            _rotation = ++_rotation % 4;

            // The effect clip is stretched over both fades, twice the rotation time.
            animation[_rotateTileEffectAnimationFindPath.name].speed =
                _rotateTileEffectAnimationFindPath.length / (_rotationTime * 2);
            animation.Blend(_rotateTileEffectAnimationFindPath.name, 1f, 0f);

            // Fades the image out, sets the new angle while it is invisible, then fades back in,
            // rather than tweening the angle.
            yield return _tileImage.DOColor(Color.clear, _rotationTime).WaitForCompletion();
            _tileImage.rectTransform.localEulerAngles = newRotation;
            yield return _tileImage.DOColor(Color.white, _rotationTime).WaitForCompletion();

            _active = true;
        }

        #endregion

        #region idle animations

        private void StartIdleSecondSight()
        {
            // Starts the idle clip at a random point so tiles shown together are out of phase.
            animation[_idleEffectAnimationSecondSight.name].normalizedTime = UnityEngine.Random.value;
            animation.Blend(_idleEffectAnimationSecondSight.name, 1f, 0f);

            _glowEffect.SetActive(true);
            _glowEffect.GetComponent<CanvasGroup>().alpha = 1f;
        }

        private void StopIdleSecondSight()
        {
            animation.Stop(_idleEffectAnimationSecondSight.name);

            _glowEffect.SetActive(false);
            // Resets this object's own rotation, which is separate from the image rotation that
            // holds the puzzle state.
            GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
        }

        private void StartIdleMechanism()
        {
            animation[_idleEffectAnimationMechanism.name].normalizedTime = UnityEngine.Random.value;
            animation.Blend(_idleEffectAnimationMechanism.name, 1f, 0f);
        }

        private void StopIdleMechanism()
        {
            animation.Stop(_idleEffectAnimationMechanism.name);
            GetComponent<RectTransform>().localEulerAngles = Vector3.zero;
        }

        #endregion

        public void OnPointerDown(PointerEventData eventData)
        {
            if (Active) {
                onPointerDown();
            }
        }
    }
}

/*
 * Shows a popup announcing a newly discovered scene, then flies it into that scene's button on the
 * main menu. ShowView fills the label and icon and plays the start clip; only after that clip ends
 * does a screen tap start the end clip. Alongside the end clip, a DOTween sequence moves and
 * scales the panel onto the matching SceneButtonView. When the move ends, the button plays its
 * discovered animation, the panel is hidden and reset, and AnimationCompletedSignal fires.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Views.Common;
using strange.extensions.signal.impl;
using DG.Tweening;

namespace Alsanor.HiddenGame.Views.MainMenu
{
    [RequireComponent(typeof(Animation))]
    public class SceneDiscoveredView : BaseView
    {
        [SerializeField]
        private MainMenuView _mainMenuView;

        [SerializeField]
        private Text _sceneLabel;

        [SerializeField]
        private Image _sceneIcon;

        [SerializeField]
        private AnimationClip _startAnimation;

        [SerializeField]
        private AnimationClip _endAnimation;

        [SerializeField] 
        private Image _background;

        private Scene _scene;

        [SerializeField]
        private RectTransform _viewTransform;

        public Signal AnimationCompletedSignal = new Signal();

        bool ToggleView             { set {                 _viewTransform.gameObject.SetActive(value); } }

        protected override void Awake()
        {
            base.Awake();
            ToggleView = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the tap listener in case the view is destroyed while still waiting for a
            // tap.
            ScreenTappedSignal.RemoveListener(HandleScreenTapped);
        }

        public void ShowView(Scene scene)
        {
            _scene = scene;
            
            ToggleView = true;
            _sceneLabel.Localize(scene.CompleteId);
            _sceneIcon.sprite = scene.Sprite;

            StartCoroutine(PlayStartAnimation());
        }

        IEnumerator PlayStartAnimation()
        {
            yield return StartCoroutine(animation.PlayAnimationRoutine(_startAnimation));
            // The tap listener is added only after the start clip ends, so tapping earlier does
            // nothing.
            ScreenTappedSignal.AddListener(HandleScreenTapped);
        }

        void HandleScreenTapped()
        {
            // Unsubscribes first so that further taps cannot start the end animation again.
            ScreenTappedSignal.RemoveListener(HandleScreenTapped);
            StartCoroutine(PlayEndAnimation());
        }

        IEnumerator PlayEndAnimation()
        {
            // The panel's move lasts 85% of the end clip and uses the keys of the clip's first
            // curve as its easing.
            float animationDuration = _endAnimation.length * 0.85f;
            animation.Play(_endAnimation.name);

            foreach (SceneButtonView buttonView in _mainMenuView.SceneButtons)
            {
                if(buttonView.SceneId == _scene.Id)
                {
                    SceneButtonView targetView = buttonView;
                    Sequence movePanelSequence = DOTween.Sequence();
                    movePanelSequence.Append(_viewTransform.DOMove(buttonView.gameObject.transform.position, animationDuration)
                        .SetEase(new AnimationCurve(_endAnimation.curves[0].curve.keys)));
                    movePanelSequence.Join(_viewTransform.DOScale(buttonView.gameObject.transform.localScale, animationDuration));
                    movePanelSequence.OnComplete(() => MovePanelCompleted(targetView));
                }
            }
            yield return new WaitForSeconds( _endAnimation.length);
        }

        void MovePanelCompleted(SceneButtonView buttonView)
        {
            buttonView.PlayDiscoveredAnimation();
            ToggleView = false;
            // Restores the centered position and unit scale so the next ShowView starts from the
            // normal layout.
            _viewTransform.anchoredPosition = Vector2.zero;
            _viewTransform.localScale = Vector3.one;
            AnimationCompletedSignal.Dispatch();
        }
    }
}

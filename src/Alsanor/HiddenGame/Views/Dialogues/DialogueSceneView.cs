namespace Alsanor.HiddenGame.Views.Dialogues
{
    using System.Linq;
    using System.Collections;
    using Android;
    using Common;
    using Model.HOGame.Layout;
    using Model.Characters;
    using Model.Player.Setting;
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;
    using System;
    using strange.extensions.signal.impl;
    using DG.Tweening;
    using UguiExtensions.Localization;

    public class DialogueSceneView : BaseView
    {
        /// <summary>
        /// The _skip signal.
        /// </summary>
        public Signal SkippedSignal = new Signal();

        /// <summary>
        /// The options signal
        /// </summary>
        public Signal<int> OptionsSignal = new Signal<int>();

        /// <summary>
        /// The finished text reveal signal
        /// </summary>
        public Signal FinishedTextRevealSignal = new Signal();

        /// <summary>
        /// The tween time
        /// </summary>
        [SerializeField]
        private float _tweenTime = 0.75f;

        /// <summary>
        /// The canvas var scaler to get the real size in pixels
        /// </summary>
        [SerializeField]
        private CanvasScaler _canvasScaler;

        /// <summary>
        /// The speaker group with all the character views to represent the speakers.
        /// </summary>
        [SerializeField]
        private CharacterGroupView _speakerGroup;

        /// <summary>
        /// Gets the clue image.
        /// </summary>
        [SerializeField]
        private Image _clueImage;

        /// <summary>
        /// Gets the speaker indicator image.
        /// </summary>
        [SerializeField]
        private Image _speakerIndicator;

        /// <summary>
        /// Gets or Sets the value of the text.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Text _text;

        /// <summary>
        /// The Buttons in charge of dispatching the options signals.
        /// </summary>
        [SerializeField]
        private Button[] _optionButtons;

        /// <summary>
        /// Gets or Sets the value of the skip button.
        /// </summary>
        [SerializeField]
        private Button _skipButton;

        /// <summary>
        /// Gets or Sets the value of the text shown when showing options
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Text _textOptions;

        /// <summary>
        /// Gets or Sets the value of the canvas (in Order to set the dialog background to full screen size)
        /// </summary>
        [SerializeField]
        private Canvas _canvas;

        /// <summary>
        /// The black overlay background image
        /// </summary>
        [SerializeField]
        private Image _bgOverlay;

        [SerializeField]
        private RectTransform _backgroundContainer;

        public System.Action OnMovedCharacterIn;
        public System.Action OnMovedCharacterOut;

        /// <summary>
        /// Gets or sets the "current" textField component
        /// </summary>
        /// <value>The currently showing text component.</value>
        private UnityEngine.UI.Text _currentTextComponent;

        /// <summary>
        /// Gets or sets the value used to disable the skip button on startUp
        /// </summary>
        public bool ToggleSkipButton
        {
            set
            {
                _skipButton.gameObject.SetActive(value);
            }
        }

        /// <summary>
        /// Gets the options button panel.
        /// </summary>
        /// <value>The options button panel.</value>
        private GameObject _optionButtonsPanel
        {
            get
            {
                return _optionButtons[0].transform.parent.gameObject;
            }
        }

        /// <summary>
        /// Gets the text panel associated to the text.
        /// </summary>
        /// <value>The text panel.</value>
        private GameObject _textPanel
        {
            get
            {
                return _text.transform.parent.gameObject;
            }
        }

        /// <summary>
        /// Init the this instance.
        /// </summary>
        public override void Init()
        {
            for (var b = 0; b < _optionButtons.Length; b++)
            {
                var optionIndex = b;
                _optionButtons[b].onClick.AddListener(() =>
                {
                    HandleOptionsButton(optionIndex);
                });
            }

            _skipButton.onClick.AddListener(HandleSkipButton);

            _speakerGroup.OnMovedCharacterIn += HandleMovedCharacterIn;
            _speakerGroup.OnMovedCharacterOut += HandleMovedCharacterOut;
        }

        /// <summary>
        /// Occurs when the game object is getting destroyed
        /// </summary>
        protected override void OnDestroy()
        {
            for (var b = 0; b < _optionButtons.Length; b++)
            {
                _optionButtons[b].onClick.RemoveAllListeners();
            }

            _skipButton.onClick.RemoveListener(HandleSkipButton);

            _speakerGroup.OnMovedCharacterIn -= HandleMovedCharacterIn;
            _speakerGroup.OnMovedCharacterOut -= HandleMovedCharacterOut;

            ProgressSpinner.RemoveSuppressor(this.gameObject);

            base.OnDestroy();
        }

        /// <summary>
        /// Raises the button clicked event.
        /// </summary>
        /// <param name="optionIndex">The index of the Options button clicked.</param>
        private void HandleOptionsButton(int optionIndex)
        {
            OptionsSignal.Dispatch(optionIndex);
        }

        /// <summary>
        /// Handles the skip button signal
        /// </summary>
        private void HandleSkipButton()
        {
            SkippedSignal.Dispatch();
        }

        /// <summary>
        /// Shows the next line.
        /// </summary>
        /// <param name="text">The Text to show.</param>
        public void ShowNextLine(string text)
        {
            // Relies on ShowOptions having run first for the same line, since it checks whether
            // the options panel is active.
            _currentTextComponent = _optionButtonsPanel.activeInHierarchy ? _textOptions : _text;
            _currentTextComponent.text = text;
            _currentTextComponent.GetComponent<TextRevealer>().Text = text;
            // The callback is replaced on every line, so only the current reveal can clear the
            // mediator's reveal flag.
            _currentTextComponent.GetComponent<TextRevealer>().Finished = delegate { FinishedTextRevealSignal.Dispatch(); };
        }

        /// <summary>
        /// Shows the options.
        /// </summary>
        /// <param name="options">The Options to show (if there are any).</param>
        public void ShowOptions(List<string> options)
        {
            //Set the visibility of the container depending if there are any options or not
            _optionButtonsPanel.SetActive(options.Count > 0);
            // Reads activeInHierarchy on the panel just set, so the text panel is the exact
            // opposite of the options panel, as long as the parent is active.
            _textPanel.SetActive(!_optionButtonsPanel.activeInHierarchy);

            for (var i = 0; i < _optionButtons.Length; i++)
            {
                // Buttons beyond the number of options are hidden; options beyond the number of
                // buttons are dropped.
                _optionButtons[i].gameObject.SetActive(i < options.Count);
                if (i < options.Count)
                {
                    _optionButtons[i].GetLabel().text = options[i];
                }
            }
        }

        /// <summary>
        /// Shows the speakers.
        /// </summary>
        /// <param name="speakers">The speakers.</param>
        /// <param name="activeSpeaker">The active speaker.</param>
        /// <param name="characterDatas">The character datas regarding the speakers.</param>
        public void ShowSpeakers(
            Speaker[] speakers,
            Speaker activeSpeaker,
            CharacterData[] characterDatas,
            bool[] needsAnimation,
            DialogueEffect effect,
            bool isBundledEpisode,
            bool firstLine
            )
        {
            _speakerIndicator.gameObject.SetActive(activeSpeaker != null);

            _speakerGroup.SetSpeakers(
                speakers,
                characterDatas,
                isBundledEpisode,
                needsAnimation,
                () =>
                {
                    // The indicator and the background pan move only after the speaker group has
                    // finished placing the characters, so the indicator's x comes from their final
                    // positions.
                    MoveSpeakerIndicatorAndBackgroundCam(activeSpeaker, effect);
                }
            );

            PlayEffect(effect, firstLine);
        }

        /// <summary>
        /// Plays the effect that was set on previous/current lines
        /// </summary>
        /// <param name="effect">Effect.</param>
        public void PlayEffect(DialogueEffect effect, bool firstLine)
        {
            switch (effect)
            {
                case DialogueEffect.Shake:
                {
                    GetComponent<DialogueShakeAnimation>().Play(firstLine);
                }
                break;
            }
        }

        /// <summary>
        /// Stops the effect that was set on previous lines
        /// </summary>
        /// <param name="effect">Effect.</param>
        public void StopEffect(DialogueEffect effect)
        {
            switch (effect)
            {
                case DialogueEffect.Shake:
                {
                    GetComponent<DialogueShakeAnimation>().Stop();
                }
                break;
            }
        }

        /// <summary>
        /// Moves the speaker indicator.
        /// </summary>
        /// <param name="activeSpeaker">Active speaker to position the indicator.</param>
        private void MoveSpeakerIndicatorAndBackgroundCam(Speaker activeSpeaker, DialogueEffect effect)
        {
            if(activeSpeaker == null)
                return;
            
            var target = _speakerIndicator.rectTransform.anchoredPosition.ReplaceX(_speakerGroup.GetSpeakerXPosition(activeSpeaker.Id));
            if (_speakerIndicator.gameObject.activeSelf)
            {
                // Only the indicator slides; the background below jumps with no tween.
                _speakerIndicator.rectTransform.DOAnchorPos(target, _tweenTime);
            }

            // A speaker left of the anchor (negative x) pans the background by +half the reference
            // width. For example, with a 1536 reference width the background moves to x = 768.
            MoveBackground(target.x < 0);
        }

        /// <summary>
        /// Moves the background
        /// </summary>
        /// <param name="isLeft">If set to <c>true</c> is to pan to the left.</param>
        private void MoveBackground(bool isLeft)
        {
            // Half the reference width is used because SetSceneBackground scales the background to
            // twice the screen width.
            var distance = _canvasScaler.referenceResolution.x / 2f;
            var rectTransform = _backgroundContainer.GetRectTransform();
            rectTransform.anchoredPosition = rectTransform.anchoredPosition.ReplaceX(isLeft ? distance : -distance);
        }

        /// <summary>
        /// Shows the clue sprite
        /// </summary>
        /// <param name="clueSprite">The sprite of the clue, null is set to desactivate the clue image</param>
        public void ShowClue(Sprite clueSprite)
        {
            _clueImage.transform.parent.gameObject.SetActive(clueSprite != null);
            _clueImage.sprite = clueSprite;
        }

        public void ForceFinishRevealing()
        {
            _currentTextComponent.GetComponent<TextRevealer>().ForceFinish();
        }

        public void SetSceneBackground(List<LayerSprite> backgroundSprites)
        {
            if (!backgroundSprites.IsNullOrEmptyCollection())
            {
                var index = 0;

                foreach (var backgroundSprite in backgroundSprites)
                {
                    var backgroundGameObj = _backgroundContainer.CreateEmptyChildGameObject();
                    // Each layer gets its own child named background0, background1 and so on.
                    // Children are added and never removed, so calling this twice stacks the
                    // layers.
                    backgroundGameObj.name = "background" + index++;
                    var image = backgroundGameObj.AddComponent<Image>();
                    image.sprite = backgroundSprite.Sprite;
                    image.SetRealNativeSize();
                    backgroundGameObj.transform.localPosition = backgroundSprite.Layer.Origin;
                }

                var size = backgroundSprites.GetSize();
                var refRes = _canvasScaler.referenceResolution;
                // Fits the combined background width to the reference width. For example, with a
                // 3072 wide background and a 1536 reference width, scale is 0.5, and doubling
                // gives a final scale of 1.
                var scale = refRes.x / size.x;

                //We make it 2 times bigger so the max pan toched is as big as the screen we started with
                _backgroundContainer.localScale = Vector3.one * 2f * scale;
            }
        }

        public void SwitchSceneBackground()
        {
            // Flips the vertical offset around zero, so the result depends on the current y; with
            // y at 0 it has no effect.
            _backgroundContainer.anchoredPosition = new Vector2(_backgroundContainer.anchoredPosition.x, _backgroundContainer.anchoredPosition.y * -1);
        }

        /// <summary>
        /// Plays the hide characters animations
        /// </summary>
        /// <param name="completed">call to zoom out</param>
        public void MoveCharactersOut(Action completed = null)
        {
            StartCoroutine(RunMoveCharactersOutAnimation(completed));
            // The character-out event fires as the exit animation starts, not when it finishes.
            HandleMovedCharacterOut();
        }

        private IEnumerator RunMoveCharactersOutAnimation(Action completed)
        {
            // Uses the legacy Animation component on this object. completed is only invoked after
            // isPlaying turns false.
            animation.Play();
            while(animation.isPlaying)
            {
                yield return null;
            }

            if (completed != null)
            {
                completed();
            }
        }

        private void HandleMovedCharacterOut()
        {
            if (OnMovedCharacterOut != null)
            {
                OnMovedCharacterOut();
            }
        }

        private void HandleMovedCharacterIn()
        {
            if (OnMovedCharacterIn != null)
            {
                OnMovedCharacterIn();
            }
        }
    }
}

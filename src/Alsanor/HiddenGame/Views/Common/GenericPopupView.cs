/*
 * Shows a reusable popup whose content is set on each Show call from a PopupConfig: title and
 * body, as many buttons and toggles as the config fills, an optional close button, one of two
 * character images and an injected content transform. Show and Close each play their clip in a
 * coroutine and only then refresh Android spinner suppression and the back-button handler, both of
 * which follow whether the object is active. Config callbacks become UI listeners, which
 * RemoveAllListeners strips on close, disable and destroy.
 */
namespace Alsanor.HiddenGame.Views.Common
{
    using System.Collections;
    using strange.extensions.signal.impl;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Alsanor.HiddenGame.Android;
    using Alsanor.HiddenGame.Model.Localization;
    using Alsanor.Services.ErrorAnalytics;

    [RequireComponent(typeof(GraphicRaycaster))]
    public class GenericPopupView : strange.extensions.mediation.impl.View
    {
        public Signal<string> ButtonClickedSignal = new Signal<string>();
        public GenericPopUpId id;
        public Text textComponent;
        public Text bodyTextComponent;
        public Button closeButton;
        public Button[] buttons;
        public Toggle[] toggles;
        public Text[] toggleLables;
        public GameObject[] toggleContainers;
        public GameObject positiveAlice;
        public GameObject negativeAlice;
        public RectTransform contentRoot;

        public Animation popupAnimation;
        public AnimationClip showAnimation;
        public AnimationClip hideAnimation;

        private bool isInitialized;
        private bool shouldCloseOnBackButton;
        private UnityAction closeButtonCallback;

        public void Show(PopupConfig config)
        {
            // A popup already visible and configured ignores further Show calls, so a second
            // config never replaces the first until it closes.
            if (gameObject.activeSelf && isInitialized)
            {
                return;
            }

            // The flag is set before activation so that Start, which runs after the first
            // activation, sees it and does not hide the popup again.
            isInitialized = true;
            gameObject.SetActive(true);

            ConfigureText(config);
            ConfigureButtons(config);
            ConfigureToggles(config);
            ConfigureAlice(config);
            ConfigureContent(config);

            shouldCloseOnBackButton = config.shouldCloseOnBackButton;
            StartCoroutine(ShowPopupCoroutine());
        }

        private IEnumerator ShowPopupCoroutine()
        {
            if (popupAnimation != null) {
                popupAnimation.clip = showAnimation;
                popupAnimation.Rewind();
                popupAnimation.Play();

                while (popupAnimation.isPlaying) {
                    yield return null;
                }
            }
            // These run only after the show clip stops, so the back-button handler is pushed once
            // the popup is fully shown.
            UpdateAndroidProgressSpinnerSuppression();
            UpdateAndroidBackButton();
        }

        public void Close()
        {
            Close(null);
        }

        /// <summary>
        /// Closing an inactive or destroyed popup does nothing, and its callback is then dropped,
        /// not invoked.
        /// </summary>
        private void Close(UnityAction callback)
        {
            if (this != null && gameObject && gameObject.activeSelf) // close is called from unityaction, which might be called after the gameobject was destroyed
            {
                StartCoroutine(ClosePopupCoroutine(callback));
            }
        }

        private IEnumerator ClosePopupCoroutine(UnityAction callback)
        {
            // Listeners are stripped before the hide clip plays, so clicks during the animation
            // cannot start another close or call a callback twice.
            RemoveAllListeners();

            if (popupAnimation != null) {
                popupAnimation.clip = hideAnimation;
                popupAnimation.Rewind();
                popupAnimation.Play();

                while (popupAnimation.isPlaying) {
                    yield return null;
                }
            }
            // Deactivation runs OnDisable, which already removes the suppressor and pops the
            // handler; the two updates that follow take their inactive branches.
            gameObject.SetActive(false);
            UpdateAndroidProgressSpinnerSuppression();
            UpdateAndroidBackButton();

            // The callback runs last, after the popup is hidden, so it may show this popup again
            // without being stopped by the guard in Show.
            if (callback != null)
            {
                callback.Invoke();
            }
        }

        void ConfigureText(PopupConfig config)
        {
            // A null title hides the title object; a title is upper-cased with the Localization
            // culture, while the body is shown as given.
            if (textComponent && textComponent.gameObject && config.title != null)
            {
                textComponent.gameObject.SetActive(true);
                textComponent.text = config.title.ToLocalUpper(Localization.GetCultureInfo());
            }
            else if (textComponent && textComponent.gameObject)
            {
                textComponent.gameObject.SetActive(false);
            }

            if (bodyTextComponent && bodyTextComponent.gameObject && config.body != null)
            {
                bodyTextComponent.gameObject.SetActive(true);
                bodyTextComponent.text = config.body;
            }
            else if (bodyTextComponent && bodyTextComponent.gameObject)
            {
                bodyTextComponent.gameObject.SetActive(false);
            }
        }

        void ConfigureToggles(PopupConfig config)
        {
            // toggleContainers and toggleLables are indexed in step with toggles, so both must be
            // at least as long. Example: three toggles and two callbacks show toggles 0 and 1 and
            // hide toggle 2, whose caption is also cleared.
            for (var toggleIndex = 0; toggleIndex < toggles.Length; toggleIndex++)
            {
                toggles[toggleIndex].onValueChanged.RemoveAllListeners();

                if (config.toggleCallbacks != null && toggleIndex < config.toggleCallbacks.Length)
                {
                    toggleContainers[toggleIndex].gameObject.SetActive(true);
                    toggles[toggleIndex].onValueChanged.AddListener(config.toggleCallbacks[toggleIndex]);
                }
                else
                {
                    toggleContainers[toggleIndex].gameObject.SetActive(false);
                }

                // States apply even to hidden toggles. Setting isOn after the listener is added
                // notifies listeners when the value changes, so a config callback can run during
                // Show.
                if (config.toggleStates != null && toggleIndex < config.toggleStates.Length)
                {
                    toggles[toggleIndex].isOn = config.toggleStates[toggleIndex];
                }

                if (config.toggleCaptions != null && toggleIndex < config.toggleCaptions.Length)
                {
                    toggleLables[toggleIndex].text = config.toggleCaptions[toggleIndex];
                }
                else
                {
                    toggleLables[toggleIndex].text = string.Empty;
                }
            }
        }

        void ConfigureButtons(PopupConfig config)
        {
            // Example: three buttons and two callbacks show buttons 0 and 1 and hide button 2; a
            // true shouldAutoClose entry makes that button close the popup first and call its
            // callback after the hide clip.
            for (var buttonIndex = 0; buttonIndex < buttons.Length; buttonIndex++)
            {
                buttons[buttonIndex].onClick.RemoveAllListeners();

                if (config.buttonCallbacks != null && buttonIndex < config.buttonCallbacks.Length)
                {
                    buttons[buttonIndex].gameObject.SetActive(true);
                    if(config.shouldAutoClose != null && buttonIndex < config.shouldAutoClose.Length && config.shouldAutoClose[buttonIndex])
                    {
                        // A C# for-loop variable is shared by all iterations, so capturing
                        // buttonIndex directly would read its final value, buttons.Length, at
                        // click time.
                        var innerButtonIndex = buttonIndex;
                        buttons[buttonIndex].onClick.AddListener(()=> Close(config.buttonCallbacks[innerButtonIndex]));
                    }else{
                        buttons[buttonIndex].onClick.AddListener(config.buttonCallbacks[buttonIndex]);
                    }
                }
                else
                {
                    buttons[buttonIndex].gameObject.SetActive(false);
                }

                // Unlike toggles, a missing caption or state leaves the button's previous text and
                // interactable value in place, and captions are set even on hidden buttons.
                if (config.buttonCaptions != null && buttonIndex < config.buttonCaptions.Length)
                {
                    buttons[buttonIndex].SetText(config.buttonCaptions[buttonIndex].ToLocalUpper(Localization.GetCultureInfo()));
                }

                if (config.buttonStates != null && buttonIndex < config.buttonStates.Length)
                {
                    buttons[buttonIndex].interactable = config.buttonStates[buttonIndex];
                }
            }

            if (closeButton)
            {
                closeButton.gameObject.SetActive(config.shouldShowCloseButton);
                closeButton.onClick.RemoveAllListeners();
                if (config.shouldShowCloseButton)
                {
                    // The callback is kept in a field so a back press through OnBackButton closes
                    // with the same callback as the close button.
                    closeButtonCallback = config.closeButtonCallback;
                    closeButton.onClick.AddListener(() => Close(closeButtonCallback));
                }
            }
        }

        void ConfigureAlice(PopupConfig config)
        {
            if (positiveAlice && negativeAlice)
            {
                positiveAlice.SetActive(config.positive);
                negativeAlice.SetActive(!config.positive);
            }
        }

        void ConfigureContent(PopupConfig config)
        {
            if (contentRoot != null && config.contentObject != null)
            {
                // The content transform is re-parented with local scale, position and rotation
                // reset; closing the popup does not detach it.
                config.contentObject.SetParent(contentRoot);
                config.contentObject.localScale = Vector3.one;
                config.contentObject.localPosition = Vector3.zero;
                config.contentObject.localEulerAngles = Vector3.zero;
            }
        }

        private void RemoveAllListeners()
        {
            // The Unity null checks skip unassigned or destroyed entries, since this also runs
            // from OnDisable and OnDestroy.
            foreach (var button in buttons)
            {
                if (button)
                {
                    button.onClick.RemoveAllListeners();
                }
            }

            foreach (var toggle in toggles)
            {
                if (toggle)
                {
                    toggle.onValueChanged.RemoveAllListeners();
                }
            }

            if (closeButton)
            {
                closeButton.onClick.RemoveAllListeners();
            }
        }

        private void UpdateAndroidProgressSpinnerSuppression()
        {
            if (gameObject.activeInHierarchy)
            {
                ProgressSpinner.AddSuppressor(gameObject);
            }
            else
            {
                ProgressSpinner.RemoveSuppressor(gameObject);
            }
        }

        private void UpdateAndroidBackButton()
        {
            if (gameObject.activeInHierarchy)
            {
                BackButtonView.PushBackButtonHandler(OnBackButton);
            }
            else
            {
                BackButtonView.PopBackButtonHandler(OnBackButton);
            }
        }

        private void OnBackButton()
        {
            if (shouldCloseOnBackButton)
            {
                Close(closeButtonCallback);
            }
        }

        #region Monobehaviour

        GraphicRaycaster _raycaster;
        protected override void Start()
        {
            base.Start();
            _raycaster = GetComponent<GraphicRaycaster>();

            // A popup left active in the scene but never shown is hidden here; one already opened
            // by Show stays visible.
            if (!isInitialized)
            {
                gameObject.SetActive(false);
            }

            // These name-dispatch listeners are runtime listeners like the config ones, so the
            // RemoveAllListeners calls in ConfigureButtons and on close remove them as well.
            foreach (var button in buttons)
            {
                var b = button;
                b.onClick.AddListener(() => HandleOnClick(b));
            }

            UpdateAndroidProgressSpinnerSuppression();
        }

        protected override void OnDestroy()
        {
            RemoveAllListeners();
            base.OnDestroy();
        }

        /// <summary>
        /// Covers deactivation from outside Close, so the suppressor and back handler are released
        /// however the popup goes away.
        /// </summary>
        private void OnDisable()
        {
            RemoveAllListeners();
            ProgressSpinner.RemoveSuppressor(gameObject);
            BackButtonView.PopBackButtonHandler(OnBackButton);
        }

        void Update(){
            // Whenever the raycaster is found disabled it is logged with the popup id and active
            // state and switched back on, so the popup keeps receiving clicks.
            if(_raycaster && !_raycaster.enabled){
                var metadata = new System.Collections.Generic.Dictionary<string, object>(){
                    {"popup", id},
                    {"go active", gameObject.activeInHierarchy},
                };
                Log.Warning("Raycaster disabled for GenericPopup", metadata: metadata);
                _raycaster.enabled = true;
            }
        }

        #endregion

        private void HandleOnClick(Button button)
        {
            ButtonClickedSignal.Dispatch(button.name);
        }
    }
}

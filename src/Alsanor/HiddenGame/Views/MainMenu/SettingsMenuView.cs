/*
 * Holds the settings menu's widgets, turns their clicks and toggle changes into signals, and
 * slides the menu in and out by playing each state of its legacy Animation forward or backward.
 * Start snaps the menu hidden, then wires the buttons and fills the ID and version labels, which
 * production builds hide. MoveMenu activates the object before showing and waits in a coroutine
 * for the animation to stop. It deactivates the object only after hiding and then invokes the
 * optional callback with the new state.
 */
using System.Collections;
using UnityEngine.UI;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Util.Versioning;
using Alsanor.HiddenGame.Views.Common;
using strange.extensions.signal.impl;
using UnityEngine;
using static Alsanor.Services.SBS;
using SerializeField = UnityEngine.SerializeField;

namespace Alsanor.HiddenGame.Views.MainMenu
{
    
    public class SettingsMenuView : BaseView
    {
        internal Signal<bool> ToggleMusicUpdatedSignal = new Signal<bool>();
        internal Signal<bool> ToggleSFXUpdatedSignal = new Signal<bool>();
        internal Signal<bool> ToggleMobileDownloadsUpdatedSignal = new Signal<bool>();
        internal Signal<bool> ShowMenuSignal = new Signal<bool>();
        internal Signal AndroidSignInSignal = new Signal();
        internal Signal AndroidSignOutSignal = new Signal();
        internal Signal ShowLeaderboardSignal = new Signal();
        internal Signal ShowAchievementsSignal = new Signal();
        internal Signal ShowSupportSignal = new Signal();

        [SerializeField]
        private Button _hideMenuButton;

        [SerializeField]
        private Button _hideTopMenuButton;

        public Text labelSbsId;
        public Text labelVersion;
        public Toggle ToggleMusic, ToggleSFX, ToggleAllowMobileDownloads;
        public Button AndroidSignInButton;
        public Button AndroidSignOutButton;
        public Button AndroidShowLeaderboardButton;
        public Button AndroidShowAchievementsButton;
        public GameObject AndroidSignedIn;
        public GameObject AndroidSignedOut;
        public GameObject AndroidSocial;
        public Button SupportButton;

        /// <summary>
        /// Static cache: the version text is built once and shared by every instance.
        /// </summary>
        private static string _versionString = null;
        private string VersionString
        {
            get
            {
                if (_versionString == null)
                {
                    Version version = Version.Load();
                    _versionString = string.Format("Version: {0}\n{1}\n{2}",
                        version,
                        AssetFormats.BundledFormat,
                        AssetFormats.LaterFormat
                    );
                }
                return _versionString;
            }
        }

        protected override void Start()
        {
            base.Start();
            // The object is active at Start, so this hide call jumps straight to the hidden end
            // and deactivates the menu once the animation reports it has stopped.
            MoveMenu(false, true);

            _hideMenuButton.onClick.AddListener(() =>
            {
                ShowMenuSignal.Dispatch(false);
            });
            _hideTopMenuButton.onClick.AddListener(() =>
            {
                ShowMenuSignal.Dispatch(false);
            });
            ToggleMusic.onValueChanged.AddListener(ToggleMusicUpdatedSignal.Dispatch);
            ToggleSFX.onValueChanged.AddListener(ToggleSFXUpdatedSignal.Dispatch);
            ToggleAllowMobileDownloads.onValueChanged.AddListener(ToggleMobileDownloadsUpdatedSignal.Dispatch);

            labelSbsId.text = string.Format("SBS ID: {0}", Credentials.user_id);
            labelVersion.text = VersionString;
            if(SbsConstants.PRODUCTION_BUILD)
            {
                labelSbsId.gameObject.SetActive(false);
                labelVersion.gameObject.SetActive(false);
            }

            AndroidSignInButton.onClick.AddListener(AndroidSignInSignal.Dispatch);
            AndroidSignOutButton.onClick.AddListener(AndroidSignOutSignal.Dispatch);
            AndroidShowAchievementsButton.onClick.AddListener(ShowAchievementsSignal.Dispatch);
            AndroidShowLeaderboardButton.onClick.AddListener(ShowLeaderboardSignal.Dispatch);

            SupportButton.onClick.AddListener(ShowSupportSignal.Dispatch);
        }

        public void MoveMenu(bool state, bool moveImmediate, System.Action<bool> callback = null)
        {
            // Requests that match the current active state do nothing, so repeated open or close
            // calls neither replay the animation nor invoke the callback.
            if (state != this.gameObject.activeSelf)
            {
                // Activation must come before StartCoroutine, which Unity refuses on an inactive
                // object.
                if (state) this.gameObject.SetActive(state);
                foreach (AnimationState animState in this.animation)
                {
                    animState.speed = state ? 1 : -1;
                    // With moveImmediate, each state jumps to the end it is moving toward (length
                    // when showing, zero when hiding), so the clip finishes at once. Otherwise a
                    // hide starts from length minus the current time.
                    if (moveImmediate) animState.time = state ? animState.length : 0;
                    else animState.time = state ? animState.time : animState.length - animState.time;
                }
                StartCoroutine(StartAndWaitForMoveMenuAnimationEnd(state, callback));
            }
        }

        private IEnumerator StartAndWaitForMoveMenuAnimationEnd(bool state, System.Action<bool> callback)
        {
            animation.Play();

            while (animation.isPlaying)
                yield return null;

            // Deactivating only after the reverse animation stops keeps the slide-out visible.
            if (!state) this.gameObject.SetActive(false);

            if (callback != null) callback(state);
        }
    }
}

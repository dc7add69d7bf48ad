/*
 * Plays a cutscene video through HiddenVideoPlayer and turns its events into signals.
 * OnVideoFinished becomes CutsceneFinishedSignal, loading errors become LoadFailedSignal, and the
 * skip button stops playback and dispatches SkippedSignal. Init must run before playback so that
 * video clicks and the skip button are wired; it also shows the extra background only on iPhone.
 */
namespace Alsanor.HiddenGame.Views
{
    using strange.extensions.mediation.impl;
    using UnityEngine;
    using UnityEngine.UI;
    using strange.extensions.signal.impl;
    using global::Alsanor.HiddenGame.Model.Player;

    public class CutsceneView : View
    {
        public Signal SkippedSignal = new Signal();
        public Signal CutsceneFinishedSignal = new Signal();
        public Signal<System.Exception> LoadFailedSignal = new Signal<System.Exception>();

        [SerializeField]
        private Button buttonSkip;
        [SerializeField]
        public HiddenVideoPlayer VideoPlayer;
        [SerializeField]
        private GameObject iosBackground;

        [Inject]
        public GameSettings GameSettings { get; set; }

        public void StartScene(string moviePath)
        {
            ShowMovie(true, moviePath);
        }

        /// <summary>
        /// Records which way the skip button's animation was last run; it flips on each video
        /// click.
        /// </summary>
        private bool _isSkipButtonActive;

        public bool ToggleSkipButton
        {
            set
            {
                buttonSkip.gameObject.SetActive(value);
            }
        }

        public void Init()
        {
            VideoPlayer.OnVideoClicked += HandleVideoClicked;
            buttonSkip.onClick.AddListener(HandleButtonSkip);
            iosBackground.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
        }


        private void ShowMovie(bool state, string pathToVideo = null)
        {
            // Playback is muted only when both music and sound effects are muted.
            var muted = GameSettings.MuteMusic && GameSettings.MuteSFX;
            try
            {
                if (state)
                {
                    // The usesZip flag passed to Play is true only on iPhone.
                    var usesZip = Application.platform == RuntimePlatform.IPhonePlayer;
                    VideoPlayer.OnVideoFinished += CutsceneFinishedSignal.Dispatch;
                    VideoPlayer.Play(pathToVideo, HandleLoadingException, usesZip, muted);
                }
                else
                {
                    VideoPlayer.Stop();
                }
            }
            catch (System.Exception ex)
            {
                AlsanorDebug.LogWarning(ex.Message);
            }
        }

        private void HandleLoadingException(System.Exception ex)
        {
            LoadFailedSignal.Dispatch(ex);
        }

        private void HandleButtonSkip()
        {
            // Stops the video before dispatching, so listeners such as CutsceneMediator.Exit run
            // after Stop has been called.
            ShowMovie(false);
            SkippedSignal.Dispatch();
        }


        private void HandleVideoClicked()
        {
            // Successive clicks alternate between PlayBackwards and Play on the skip button's
            // Animation, starting with Play.
            if (_isSkipButtonActive)
            {
                buttonSkip.animation.PlayBackwards();
            }
            else
            {
                buttonSkip.animation.Play();
            }

            _isSkipButtonActive = !_isSkipButtonActive;
        }
    }
}

/*
 * Drives one scene button on the main menu. It shows the scene's mastery as "current/max" text
 * with a fill bar, swaps the background and maxed icon once the scene is completed, and reports
 * clicks by sending the scene id through OnSceneButtonClicked. SetupView sets the static state.
 * When a score or status change is pending, SetupView leaves the earlier values in place so that
 * AnimateSceneProgress or AnimateSceneStatus can animate from them afterwards. A discovered scene
 * can stay hidden until PlayDiscoveredAnimation reveals it. Each animation sets the clip on the
 * legacy Animation component and then plays it.
 */
using System.Collections;
using DesignByContract;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Util;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Views.MainMenu
{
    public class SceneButtonView : strange.extensions.mediation.impl.View
    {
        /// <summary>
        /// Total seconds the mastery bar spends filling across all levels of one
        /// AnimateSceneProgress run, split among the levels by each level's share of the score.
        /// </summary>
        private const float ANIMATION_DURATION = 1f;

        /// <summary>
        /// Must be "scene" followed by a single digit from 1 to 5, e.g. scene3; Start also rejects
        /// an empty value.
        /// </summary>
        [Regex("^(?<sceneId>scene[1-5]{1})$", "e.g: scene1")]
        public string SceneId;

        [SerializeField]
        private Button _button;

        [SerializeField]
        private Text _labelProgress;

        [SerializeField]
        private GameObject _lockedIcon;

        [SerializeField]
        private Image iconHighlight;

        [SerializeField]
        private Image imageBackground;

        [SerializeField]
        private Sprite backgroundNormal;

        [SerializeField]
        private Sprite backgroundCompleted;

        [SerializeField]
        private GameObject panelInfo;

        [SerializeField]
        private Image _progressMastery;

        [SerializeField]
        private GameObject _progressMasteryPanel;

        [SerializeField]
        private Image _masteryStatus;

        [SerializeField]
        private Image _masteryStatusLocked;

        [SerializeField]
        private Sprite _masteryIconSprite;

        [SerializeField]
        private AnimationClip _discoveredAnimation;

        [SerializeField]
        private AnimationClip _disabledAnimation;

        [SerializeField]
        private AnimationClip _badgeGainedAnimation;

        [SerializeField]
        private AnimationClip _maxScoreReachedAnimation;

        [SerializeField]
        private AnimationClip _maxedAnimation;

        [SerializeField]
        private GameObject _iconMaxed;

        public Signal<string> OnSceneButtonClicked = new Signal<string>();

        [Inject]
        public PlaySFXSignal PlaySFXSignal { get; set; }

        /// <summary>
        /// Only toggles the Button component, so the button stays visible but ignores clicks while
        /// false.
        /// </summary>
        public bool Enable             { set {                 _button.enabled = value; } }

        protected override void Start()
        {
            base.Start();

            // Fails through Check.Require when no scene id was set, before any click listener is
            // attached.
            Check.Require(!string.IsNullOrEmpty(SceneId), "No SceneId set in SceneButtonView");

            _button.onClick.AddListener(HandleButtonClicked);
        }

        void HandleButtonClicked()
        {
            OnSceneButtonClicked.Dispatch(SceneId);
        }

        public void Highlight()
        {
            iconHighlight.gameObject.SetActive(true);

            // A Timer owned by this view later calls HandleHighlightTimeOut, which hides the
            // highlight again.
            Alsanor.HiddenGame.Util.Timer timer = new Alsanor.HiddenGame.Util.Timer(this);
            timer.StartTimer(5, HandleHighlightTimeOut, 5);
        }

        public void SetupView(SceneProgress sceneProgress, HOGameModel hoGameModel, bool showDiscovered, bool showScoreUpdate, bool showStatusUpdate)
        {
            // Discovered scenes stay hidden while showDiscovered is true, because
            // PlayDiscoveredAnimation activates the button later; undiscovered scenes are always
            // hidden.
            gameObject.SetActive(sceneProgress.Discovered && !showDiscovered);
            _labelProgress.gameObject.SetActive(true);
            panelInfo.SetActive(true);

            if (!showScoreUpdate)
            {
                UpdateToCurrentProgress(sceneProgress);

                // A completed scene hides the bar and the status icon and shows the maxed icon on
                // the completed background.
                _progressMasteryPanel.SetActive(!sceneProgress.Completed);
                _masteryStatus.gameObject.SetActive(!sceneProgress.Completed);

                imageBackground.sprite = sceneProgress.Completed ? backgroundCompleted : backgroundNormal;

                _iconMaxed.SetActive(sceneProgress.Completed);
            }
            else
            {
                // Shows the mastery and bar fill from before the last play, which is where
                // AnimateSceneProgress starts.
                UpdateToPreviousProgress(sceneProgress, hoGameModel);
            }
            
            // When a status change is pending, the lock icon keeps its old state and
            // AnimateSceneStatus plays the change instead.
            if (!showStatusUpdate)
                _lockedIcon.SetActive(sceneProgress.Disabled);
        }

        private void UpdateToCurrentProgress(SceneProgress sceneProgress)
        {
            _labelProgress.text = string.Format("{0}/{1}", sceneProgress.Mastery, sceneProgress.Scene.MaxPossibleMastery);
            _progressMastery.fillAmount = sceneProgress.ProgressToNextMastery;
        }

        private void UpdateToPreviousProgress(SceneProgress sceneProgress, HOGameModel hoGameModel)
        {
            _labelProgress.text = string.Format("{0}/{1}", hoGameModel.StartingMastery, sceneProgress.Scene.MaxPossibleMastery);
            _progressMastery.fillAmount = hoGameModel.StartingMasteryProgress;
        }

        void HandleHighlightTimeOut()
        {
            iconHighlight.gameObject.SetActive(false);
        }
        
        public void PlayDiscoveredAnimation()
        {
            // Activates the object first, since SetupView may have hidden it for this reveal.
            gameObject.SetActive(true);
            animation.clip = _discoveredAnimation;
            animation.Play();

            PlaySFXSignal.Dispatch("reg_hint");
        }

        public IEnumerator AnimateSceneProgress(HOGameModel hoGameModel, System.Action<int> animateTopBarBadgesToUse, System.Action onComplete)
        {
            SceneProgress sceneProgress = hoGameModel.Scene.Progress;

            UpdateToPreviousProgress(sceneProgress, hoGameModel);

            int pointsToDistribute = hoGameModel.LastPlayScore;
            // Walks each mastery level from the starting one up to the current one. Passed levels
            // fill to full and the last level fills to ProgressToNextMastery. Example:
            // StartingMastery 1, Mastery 2, start fill 0.5, end fill 0.25, score 300,
            // requirements[1] 400 and [2] 800. Level 1 takes min(300, 400*0.5)=200 points and
            // level 2 takes min(100, 800*0.25)=100.
            for (int level = hoGameModel.StartingMastery; level <= sceneProgress.Mastery; level++)
            {
                float progressBarUpperLimit = (level < sceneProgress.Mastery) ? 1f : sceneProgress.ProgressToNextMastery;
                float progressInThisMastery = progressBarUpperLimit - _progressMastery.fillAmount;
                int pointsInThisMastery = 0;
                // Levels past the end of MasteryScoreRequirements receive no points.
                if (level < hoGameModel.Scene.MasteryScoreRequirements.Length)
                    pointsInThisMastery = (pointsToDistribute < hoGameModel.Scene.MasteryScoreRequirements[level] * progressInThisMastery) ? pointsToDistribute : (int)(hoGameModel.Scene.MasteryScoreRequirements[level] * progressInThisMastery);

                pointsToDistribute -= pointsInThisMastery;
                float percent = (float) pointsInThisMastery/hoGameModel.LastPlayScore;

                // Sets the bar speed per second so this level takes ANIMATION_DURATION times its
                // share of the score. In the example both levels move at 0.75 per second, taking
                // about 0.67 and 0.33 seconds.
                float step = progressInThisMastery/(ANIMATION_DURATION*percent);

                // Reset on every level, so with the comparison below the badge callback fires on
                // each level-up with StartingBadges plus the levels gained so far.
                int badgesToAnimate = hoGameModel.StartingBadges;

                _labelProgress.text = string.Format("{0}/{1}", level, sceneProgress.Scene.MaxPossibleMastery);
                while (_progressMastery.fillAmount < progressBarUpperLimit)
                {
                    _progressMastery.fillAmount = Mathf.Min(_progressMastery.fillAmount + Time.deltaTime * step, progressBarUpperLimit);
                    yield return null;

                    // A full bar marks a level-up. The bar restarts at zero only while the level
                    // is below MaxPossibleMastery - 1, so the top level stays full. The top bar is
                    // told the new badge count, and the inner loop ends so the next level begins.
                    if (_progressMastery.fillAmount >= 1)
                    {
                        if (level < sceneProgress.Scene.MaxPossibleMastery - 1)
                            _progressMastery.fillAmount = 0;

                        int gainedMasteryLevel = level + 1 - hoGameModel.StartingMastery;
                        int newBadgesToUse = hoGameModel.StartingBadges + gainedMasteryLevel;

                        if (badgesToAnimate < newBadgesToUse)
                        {
                            badgesToAnimate = newBadgesToUse;
                            animateTopBarBadgesToUse(badgesToAnimate);
                        }

                        // Skips the badge animation for a completed scene, whose maxed animation
                        // plays after the loop.
                        if (!hoGameModel.Scene.Progress.Completed)
                        {
                        animation.clip = _badgeGainedAnimation;
                        animation.Play();
                        yield return new WaitForSeconds(animation.clip.length);
                        }
                        break;
                    }
                }
            }

            if (hoGameModel.Scene.Progress.Completed)
            {
                imageBackground.sprite = backgroundCompleted;
                animation.clip = _maxedAnimation;
                animation.Play();
                yield return new WaitForSeconds(animation.clip.length);
            }
            // Runs only after every fill and animation wait has finished, so callers can chain
            // their next step on it.
            onComplete();
        }

        public float AnimateSceneStatus(SceneProgress sceneProgress)
        {
            // Plays the disabled clip forward from its start when the scene became disabled, or
            // backward from its end when it became enabled. The clip length is returned so the
            // caller can wait for it.
            animation[_disabledAnimation.name].speed = sceneProgress.Disabled ? 1 : -1;
            animation[_disabledAnimation.name].normalizedTime = sceneProgress.Disabled ? 0f : 1;

            animation.Play(_disabledAnimation.name);

            return _disabledAnimation.length;
        }
    }
}

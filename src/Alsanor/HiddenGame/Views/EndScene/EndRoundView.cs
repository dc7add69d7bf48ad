/*
 * Drives the end-of-round screen for hidden-object scenes and puzzles. A caller first hands the
 * round's EndRoundData to SetupEndRound, which sets up the replay and continue buttons and then
 * runs six init steps that fill score labels, mastery icons and a shared array of reward slots.
 * DrawView then runs one coroutine that plays six stages in order, each waiting for the one
 * before. Reward slots are filled in a fixed order (task rewards, then puzzle energy, then
 * non-badge random rewards), and _numberOfRewards tracks the next free slot. SkipAnimations sets a
 * flag that every stage clip polls and also cuts the reward fly-in animations short.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.UguiExtensions.SpriteLibrary;

namespace Alsanor.HiddenGame.Views.EndScene {
	/// <summary>
	/// Nearly every member reads _endRoundData, so SetupEndRound must run before DrawView or
	/// SkipAnimations. Calling SetupEndRound a second time would keep appending to the reward lists
	/// and advancing _numberOfRewards instead of starting over.
	/// </summary>
	public class EndRoundView : BaseView {

        private const string STAGE_ONE_CLIP = "EndRound_Stage1";
        private const string STAGE_TWO_CLIP = "EndRound_Stage2";
        private const string STAGE_THREE_CLIP = "EndRound_Stage3";
        private const string STAGE_FIVE_CLIP = "EndRound_Stage5";
        private const string STAGE_SIX_CLIP = "EndRound_Stage6";

        /// <summary>
        /// Reward label format of name and amount, e.g. a localized name and a value of 50 give
        /// "name: 50".
        /// </summary>
        private const string REWARD = "{0}: {1}";
        /// <summary>
        /// Energy refills show only their localized name, with no amount.
        /// </summary>
        private const string REWARD_ENERGY_REFILL = "{0}";
        /// <summary>
        /// Icons are looked up in _rewardIconLibrary by this prefix plus the reward type name.
        /// </summary>
        private const string ICONS_PREFIX = "icon_";

        private const float DELAY = 1f;

        public string ReplayCostLabel {
            set {
                _replayButtonLabel.text = value;
            }
        }

        /// <summary>
        /// Hiding the replay button also moves the continue button to x = 0, so it takes the centre
        /// instead of leaving a gap.
        /// </summary>
        public bool ShowReplayButton {
            set {
                _replayButton.gameObject.SetActive(value);
                if (!value) {
                    var rect = _continueButton.GetComponent<RectTransform>();
                    rect.anchoredPosition = rect.anchoredPosition.ReplaceX(0f);
                }
            }
        }

        /// <summary>
        /// True only for an HO scene whose task is not completed and whose model has a task to
        /// grind for; PlayAnimations reads it after stage four to show or hide the explanation
        /// bubble and pointer.
        /// </summary>
        public bool NeedsContinueButtonExplanation {
            get {
                return (!_endRoundData.TaskIsCompleted && _endRoundData.IsHOScene && _endRoundData.HOGameModel.HasTaskToGrindFor);
            }
        }

        /// <summary>
        /// Besides showing the panel, this resets the continue label to the plain localized
        /// continue text, upper-cased with the localization culture.
        /// </summary>
        public void ShowTaskCompletedPanel(ITask task) {
            _taskCompletedPanel.Show(task);
            _continueButtonLabel.text = Localization.GetText("hoscene.paused.button.continue", true).ToLocalUpper(CultureInfo);
        }

        /// <summary>
        /// Culture from the localization system, used for every ToLocalUpper call so upper-casing
        /// follows the game language.
        /// </summary>
        private CultureInfo CultureInfo {
            get {
                return Localization.GetCultureInfo();
            }
        }

        public Signal ReplayButtonPressedSignal = new Signal();
        public Signal CloseButtonPressedSignal = new Signal();
        public Signal ContinueButtonPressedSignal = new Signal();
        /// <summary>
        /// Carries true or false from the score animator's sound callback through PlayScoreSound to
        /// whoever plays the looping score sound.
        /// </summary>
        public Signal<bool> PlaySFXScoreLoopSignal = new Signal<bool>();

        [SerializeField] private GameObject _stage1;
        [SerializeField] private GameObject _stage2;

        // stage 3
        [SerializeField] private GameObject _totalScore;
        [SerializeField] private GameObject _highScore;
        [SerializeField] private Text _baseScoreLabel;
        [SerializeField] private Text _accuracyScoreLabel;
        [SerializeField] private Text _timeScoreLabel;
        [SerializeField] private Text _totalScoreLabel;
        [SerializeField] private Text _newHighScoreLabel;
        [SerializeField] private Button _replayButton;
        [SerializeField] private Text _replayButtonLabel;
        [SerializeField] private Button _closeButton;

        // stage 4
        [SerializeField] private Button _continueButton;
        [SerializeField] private Sprite _greyButtonSprite;
        [SerializeField] private Text _continueButtonLabel;
        [SerializeField] private Text _continueButtonExplanation;
        [SerializeField] private Image _continueButtonIconImage;
        [SerializeField] private Image _continueButtonPointer;

        [SerializeField] private PanelTask _taskCompletedPanel;
        [SerializeField] private EndRoundRewardAnimation _randomRewardAnimation;
        [SerializeField] private EndRoundRewardAnimation _puzzleRewardAnimation;

        // stage 4
        [SerializeField] private Text _sceneOrTaskCompleted;
        [SerializeField] private Text _sceneOrTaskLabel;
        [SerializeField] private Text _sceneOrTaskMasteryLabel;
        [SerializeField] private Text _rewardsLabel;

        [SerializeField]
        private SpriteLibrary _spriteLib;

        /// <summary>
        /// Indexed by mastery level: icon i stands for level i + 1, so the next-star marker sits on
        /// the icon at index Scene.Progress.Mastery.
        /// </summary>
        [SerializeField] private Image[] _masteryIcons;
        [SerializeField] private Sprite _masterySprite;
        [SerializeField] private Sprite _masteryLockedSprite;
        [SerializeField] private Image _masteryProgressBar;
        [SerializeField] private GameObject _masteryPanel;
        [SerializeField] private GameObject _masteryBar;
        [SerializeField] private Text _masteryBarSceneName;
        [SerializeField] private Image _nextStarMarker;
        [SerializeField] private ScoreAndMasteryAnimator _scoreAndMasteryAnimator;

        [NonSerialized]
        public LabelSprite flyInRewardTarget;

        // stage 5 - here comes the reward in all its glory!
        private readonly List<KeyValuePair<LabelSprite, Sprite>> _puzzleRewardsList = new List<KeyValuePair<LabelSprite, Sprite>>();
        /// <summary>
        /// Each entry pairs a filled reward slot with the icon that flies to it; ShowRandomRewards
        /// passes this list to the random reward animation.
        /// </summary>
        private readonly List<KeyValuePair<LabelSprite, Sprite>> _randomRewardsList = new List<KeyValuePair<LabelSprite, Sprite>>();

        [SerializeField] private GameObject _rewards;

        [SerializeField] private LabelSprite[] _rewardSprites;

        [SerializeField] private SpriteLibrary _rewardIconLibrary;
        [SerializeField] private Text _labelReward;
        [SerializeField] private Text _energyAmount;
        [SerializeField] private Image _energyImage;
        [SerializeField] private Text _rewardsTitle;

        /// <summary>
        /// Energy value currently shown in the puzzle target slot; it starts at that slot's reward
        /// value and goes up by one as each fly-in ends.
        /// </summary>
        private int _puzzleEnergyValue;
        /// <summary>
        /// Number of extra energy units the puzzle awarded; it stays 0 unless InitPuzzleRewards
        /// ran, and SkipPuzzleAnimations checks it.
        /// </summary>
        private int _additionalEnergy;
        /// <summary>
        /// Index in _rewardSprites of the slot that receives the puzzle energy.
        /// </summary>
        private int _puzzleTargetIndex;

        [SerializeField] private Animation _taskAnimation;

        private EndRoundData _endRoundData;
        /// <summary>
        /// Set only by SkipAnimations; the skip lambdas passed to PlayAnimationRoutine read this
        /// field when they are called, so a skip that comes mid-stage still reaches the clips
        /// already playing.
        /// </summary>
        private bool _skipAnimations;
        /// <summary>
        /// Next free index in _rewardSprites, which is also the number of slots filled so far.
        /// </summary>
        private int _numberOfRewards;

        /// <summary>
        /// Button clicks go straight to the signals' Dispatch, so mediators subscribe to the
        /// signals rather than to the buttons.
        /// </summary>
        protected override void Start() {
            base.Start();
            _closeButton.onClick.AddListener(CloseButtonPressedSignal.Dispatch);
            _replayButton.onClick.AddListener(ReplayButtonPressedSignal.Dispatch);
            _continueButton.onClick.AddListener(ContinueButtonPressedSignal.Dispatch);
        }

        /// <summary>
        /// Removes the same method-group delegates added in Start; they compare equal because they
        /// have the same target and method, so the removal matches.
        /// </summary>
        protected override void OnDestroy() {
            _closeButton.onClick.RemoveListener(CloseButtonPressedSignal.Dispatch);
            _replayButton.onClick.RemoveListener(ReplayButtonPressedSignal.Dispatch);
            _continueButton.onClick.RemoveListener(ContinueButtonPressedSignal.Dispatch);

            base.OnDestroy();
        }

        /// <summary>
        /// Replay is offered only for an HO scene whose task is still open. A completed task shows
        /// its panel; otherwise the continue button is set up and the replay label shows the
        /// scene's energy cost.
        /// </summary>
        public void SetupEndRound(EndRoundData data) {
            _endRoundData = data;
            ShowReplayButton = _endRoundData.IsHOScene && !_endRoundData.TaskIsCompleted;
            if (_endRoundData.TaskIsCompleted) {
                ShowTaskCompletedPanel(_endRoundData.Task);
            } else {
                SetupContinueButton();
                ReplayCostLabel = _endRoundData.HOGameModel.Scene.EnergyCost.ToString();
            }
            SetStages();
        }

        private void ShowContinueButtonExplanation(bool state) {
            _continueButtonExplanation.transform.parent.gameObject.SetActive(state);
            _continueButtonPointer.gameObject.SetActive(state);
        }

        /// <summary>
        /// "{0:n0}" gives whole numbers with the current culture's group separator, e.g. 12345
        /// becomes "12,345" in an English culture. Total and high score start at "0" and are not
        /// set here.
        /// </summary>
        private void SetScoreLabels() {
            _baseScoreLabel.text = string.Format("{0:n0}", _endRoundData.HOGameModel.BaseScore);
            _accuracyScoreLabel.text = string.Format("{0:n0}", _endRoundData.HOGameModel.AccuracyScore);
            _timeScoreLabel.text = string.Format("{0:n0}", _endRoundData.HOGameModel.TimeScore);
            _totalScoreLabel.text = "0";
            _newHighScoreLabel.text = "0";
        }

        /// <summary>
        /// Unreachable icons are cleared first, then icons below StartingMastery get the earned
        /// sprite. With 5 icons, MaxPossibleMastery 3 and StartingMastery 1, icon 0 is earned,
        /// icons 1 and 2 keep their current sprite, and icons 3 and 4 lose theirs.
        /// </summary>
        private void SetMastery(HOGameModel hoGameModel) {
            HideUnreachableMasteries();
            for (int i = 0; i < _masteryIcons.Length; i++) {
                if (i < hoGameModel.StartingMastery) {
                    _masteryIcons[i].sprite = _masterySprite;
                }
            }
            // Image.fillAmount works in the 0 to 1 range.
            _masteryProgressBar.fillAmount = hoGameModel.StartingMasteryProgress;
        }

        /// <summary>
        /// The label defaults to plain continue text; only an HO scene with a task to grind for
        /// swaps in that task's label, icon and explanation.
        /// </summary>
        private void SetupContinueButton() {
            _continueButtonLabel.text = Localization.GetText("hoscene.paused.button.continue", true).ToLocalUpper(CultureInfo);
            if (_endRoundData.IsHOScene && _endRoundData.HOGameModel.HasTaskToGrindFor) {
                var nextTask = _endRoundData.HOGameModel.TaskToGrindFor;
                AssignTaskToContinueButton(nextTask);
            }
        }

        private void AssignTaskToContinueButton(ITask nextTask) {
            // With no task the default continue label set by the caller stays.
            if (nextTask == null) return;

            _continueButtonLabel.text = Localization.GetText(nextTask.ButtonKey, true).ToLocalUpper(CultureInfo);
            _continueButtonIconImage.sprite = _spriteLib[nextTask.TypeIconName];
            // If the task can already be done, the explanation names it. If not, it shows the
            // task's grind text filled with the missing amount, and the button is greyed out and
            // made non-interactable.
            if (_endRoundData.HOGameModel.CanDoTaskGrindedFor) {
                _continueButtonExplanation.text = Localization.GetText(nextTask.NameKey, true);
            } else {
                _continueButtonExplanation.text = Localization.GetFormattedText(nextTask.GrindKey, new object[] { _endRoundData.HOGameModel.MissingGrindForNextTask });
                DisableContinueButton();
            }
        }

        private void DisableContinueButton() {
            _continueButton.GetComponent<Image>().sprite = _greyButtonSprite;
            _continueButton.interactable = false;
        }

        /// <summary>
        /// Clears the sprite of every icon at an index equal to or above the scene's maximum
        /// mastery, so a scene capped at 3 shows only icons 0 to 2.
        /// </summary>
        private void HideUnreachableMasteries() {
            for (int i = 0; i < _masteryIcons.Length; i++) {
                if (i >= _endRoundData.HOGameModel.Scene.MaxPossibleMastery) {
                    _masteryIcons[i].sprite = null;
                }
            }
        }

        /// <summary>
        /// DrawView calls this before the stages start, so slots filled during setup stay invisible
        /// until a stage calls EnableReward on them.
        /// </summary>
        private void HideRewards() {
            for (int i = 0; i < _rewardSprites.Length; i++) {
                _rewardSprites[i].gameObject.SetActive(false);
                _rewardSprites[i].Image.enabled = false;
                _rewardSprites[i].Label.enabled = false;
            }
        }

        private void EnableReward(LabelSprite sprite) {
            sprite.gameObject.SetActive(true);
            sprite.Image.enabled = true;
            sprite.Label.enabled = true;
        }

        private void SetupReward(int rewardSpriteIndex, Reward reward) {
            SetupReward(_rewardSprites[rewardSpriteIndex], reward);
        }

        /// <summary>
        /// Fills one slot's label and icon and stores the reward on the slot.
        /// CheckOrCreateEmptyEnergy, the puzzle counters and PlayStageFour read that stored reward
        /// later.
        /// </summary>
        private void SetupReward(LabelSprite sprite, Reward reward) {
            if (reward.Type != PlayerItem.EnergyRefill) {
                sprite.Label.text = string.Format(REWARD, Localization.GetText(reward.LocaKey, true), reward.Value);
            }
            else {
                sprite.Label.text = string.Format(REWARD_ENERGY_REFILL, Localization.GetText(reward.LocaKey, true));
            }

            // The type name is lower-cased, so a reward of type Energy looks up "icon_energy".
            sprite.Image.sprite = _rewardIconLibrary[ICONS_PREFIX + reward.Type.ToString().ToLower()];
            sprite.Reward = reward;
        }

        /// <summary>
        /// The order matters: stage four puts task rewards into slots 0 onward before stage five
        /// adds puzzle energy and random rewards, and PlayStageFour relies on the task rewards
        /// sitting at the first indices.
        /// </summary>
        private void SetStages() {
            InitStageOne();
            InitStageTwo();
            InitStageThree();
            InitStageFour();
            InitStageFive();
            InitStageSix();
        }

        private void InitStageOne() {
            InitializeHOSceneData();
            // InitializeTaskData sets the same two labels that InitializeHOSceneData sets, and
            // because it runs second its text is the one that stays.
            InitializeTaskData();
            InitializePuzzleData();
        }

        private void InitStageTwo() {

        }

        /// <summary>
        /// Score, mastery and the score animator are set up only for HO scenes. The close button is
        /// shown here only when the round has no task.
        /// </summary>
        private void InitStageThree() {
            if (_endRoundData.IsHOScene)
            {
                SetScoreLabels();
                SetMastery(_endRoundData.HOGameModel);
                _scoreAndMasteryAnimator.Init(_endRoundData.HOGameModel, PlayScoreSound, 0.5f, _endRoundData.HOGameModel.IsHighScore);

                if (!_endRoundData.HasTask) {
                    _closeButton.gameObject.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Task rewards take slots from _numberOfRewards, which is still 0 here, so a task with two
        /// rewards fills slots 0 and 1.
        /// </summary>
        private void InitStageFour() {
            if (_endRoundData.HasTask) {
                foreach (var reward in _endRoundData.Task.Rewards) {
                    SetupReward(_numberOfRewards, reward);
                    _numberOfRewards++;
                }
            }
        }

        private void InitStageFive() {
            InitPuzzleRewards();
            InitRandomRewards();
        }

        private void InitStageSix() {

        }

        /// <summary>
        /// Badges are left out, and each remaining HO reward is added after whatever slots are
        /// already filled, and also to _randomRewardsList for the fly-in.
        /// </summary>
        private void InitRandomRewards() {
            if (_endRoundData.IsHOScene)
            {
                List<Reward> rewards = _endRoundData.HOGameModel.Rewards.Where(r => r.Type != PlayerItem.Badge).ToList();
                
                foreach (var reward in rewards) {
                    SetupReward(_numberOfRewards, reward);
                    _randomRewardsList.Add(new KeyValuePair<LabelSprite, Sprite>(_rewardSprites[_numberOfRewards], _rewardIconLibrary[ICONS_PREFIX + reward.Type]));
                    _numberOfRewards++;
                }
            }
        }

        /// <summary>
        /// Runs only for a puzzle with at least one extra energy unit. It picks one target slot and
        /// adds a list entry and a cloned energy image for each unit, so 3 units give 3 entries
        /// that all point at the same slot.
        /// </summary>
        private void InitPuzzleRewards() {
            if (_endRoundData.IsPuzzle && _endRoundData.PuzzleAdditionalEnergy > 0) {
                _additionalEnergy = _endRoundData.PuzzleAdditionalEnergy;
                // Reuses an energy slot that already exists, or fills a new one with 0 energy.
                _puzzleTargetIndex = CheckOrCreateEmptyEnergy();
                _rewardsLabel.Localize("puzzle.energyrewardspanel.label");
                // The counter starts from the target slot's stored reward, e.g. 5 if a task
                // already gave 5 energy, or 0 for a newly created slot.
                _puzzleEnergyValue = _rewardSprites[_puzzleTargetIndex].Reward.Value;

                Sprite image = _rewardIconLibrary[ICONS_PREFIX + PlayerItem.Energy];

                for (int i = 0; i < _additionalEnergy; i++) {
                    _puzzleRewardsList.Add(new KeyValuePair<LabelSprite, Sprite>(_rewardSprites[_puzzleTargetIndex], image));

                    ExtraRewardImage energy = CreateEnergyReward(_energyImage);
                    _puzzleRewardAnimation.AddRewardImage(energy);
                }
            }
        }

        private void PlayScoreSound(bool play)
        {
            PlaySFXScoreLoopSignal.Dispatch(play);
        }

        /// <summary>
        /// Public entry that starts the sequence; it needs SetupEndRound to have run first.
        /// </summary>
        public void DrawView() {
            HideRewards();
            StartCoroutine(PlayAnimations());
        }

        /// <summary>
        /// Each stage is a nested coroutine, so a stage starts only after the previous one
        /// finishes, including after a skip.
        /// </summary>
        private IEnumerator PlayAnimations() {
            // stage 1
            yield return StartCoroutine(PlayStageOne());

            // stage 2
            yield return StartCoroutine(PlayStageTwo());

            // stage 3
            yield return StartCoroutine(PlayStageThree());

            // stage 4
            yield return StartCoroutine(PlayStageFour());

            // The explanation is decided only now, after the task and reward stages and before the
            // reward fly-ins.
            ShowContinueButtonExplanation(NeedsContinueButtonExplanation);

            // stage 5 - here comes the reward!
            yield return StartCoroutine(PlayStageFive());

            // stage 6
            yield return StartCoroutine(PlayStageSix());
        }

        private IEnumerator PlayStageOne() {
            // The lambda lets PlayAnimationRoutine see a skip that comes after the clip has
            // started.
            yield return StartCoroutine(animation.PlayAnimationRoutine(animation.GetClip(STAGE_ONE_CLIP), true, () => _skipAnimations));
        }

        private IEnumerator PlayStageTwo() {
            // The stage-one object is switched off before stage two's clip plays.
            _stage1.SetActive(false);
            _stage2.SetActive(true);

            yield return StartCoroutine(animation.PlayAnimationRoutine(animation.GetClip(STAGE_TWO_CLIP), true, () => _skipAnimations));
        }

        /// <summary>
        /// Only HO scenes play this stage. The total-score or high-score panel is chosen first, the
        /// stage clip plays, and then the stage waits for the score animator before placing the
        /// mastery marker.
        /// </summary>
        private IEnumerator PlayStageThree() {
            if (_endRoundData.IsHOScene) {
                _totalScore.SetActive(!_endRoundData.HOGameModel.IsHighScore);
                _highScore.SetActive(_endRoundData.HOGameModel.IsHighScore);

                yield return StartCoroutine(animation.PlayAnimationRoutine(animation.GetClip(STAGE_THREE_CLIP), true, () => _skipAnimations));

                // A skip is passed on to the animator after the clip, so the frame-by-frame wait
                // below ends quickly.
                if (_skipAnimations) _scoreAndMasteryAnimator.SkipAnimations();

                while (_scoreAndMasteryAnimator.IsAnimating) yield return null;

                // At full mastery the icons are swapped for the mastered bar. Otherwise the
                // next-star marker is placed under the icon for the next level; with Mastery 1 it
                // goes under icon index 1.
                if (_endRoundData.HOGameModel.Scene.Progress.Mastery >= _endRoundData.HOGameModel.Scene.MaxPossibleMastery) {
                    ShowMasteredBar();
                }
                else {
                    _nextStarMarker.gameObject.SetActive(true);
                    // Reparenting lets the fixed offset below be relative to that icon.
                    _nextStarMarker.transform.SetParent(_masteryIcons[_endRoundData.HOGameModel.Scene.Progress.Mastery].transform);
                    _nextStarMarker.rectTransform.anchoredPosition = new Vector3(0f, -90f, 0f);
                }
            }
        }

        /// <summary>
        /// The rewards panel is shown if the task has any rewards (badges included) or the HO scene
        /// has non-badge random rewards.
        /// </summary>
        private IEnumerator PlayStageFour() {
            bool hasRandomReward = _endRoundData.IsHOScene ? _endRoundData.HOGameModel.Rewards.Where(r => r.Type != PlayerItem.Badge).ToList().Count > 0 : false;
            bool hasTaskReward = _endRoundData.HasTask && _endRoundData.Task.Rewards.Count > 0;
            bool enableRewards = hasTaskReward || hasRandomReward;
            _rewards.SetActive(enableRewards);

            if (_endRoundData.HasTask) {
                // When skipping, the task panel stays hidden but its animation still runs through
                // the skip-aware routine.
                _taskCompletedPanel.gameObject.SetActive(!_skipAnimations);
                yield return StartCoroutine(_taskAnimation.PlayAnimationRoutine(_taskAnimation.clip, true, () => _skipAnimations));

                EnableRewardsTitle();

                List<Job> jobs = new List<Job>();
                for (int i = 0; i < _endRoundData.Task.Rewards.Count; i++) {
                    EnableReward(_rewardSprites[i]);

                    // When the puzzle gives extra energy, energy slots are shown without their pop
                    // animation here; every other task reward slot gets image and label animations
                    // that run together.
                    bool needsVisualHint = (_endRoundData.IsPuzzle && _endRoundData.PuzzleAdditionalEnergy >= 1);

                    if (!needsVisualHint || _rewardSprites[i].Reward.Type != PlayerItem.Energy) {
                        var imageAnimation = _rewardSprites[i].Image.animation;
                        var labelAnimation = _rewardSprites[i].Label.animation;

                        jobs.Add(Job.make(imageAnimation.PlayAnimationRoutine(imageAnimation.clip, true, () => _skipAnimations)));
                        jobs.Add(Job.make(labelAnimation.PlayAnimationRoutine(labelAnimation.clip, true, () => _skipAnimations)));
                    }
                }

                while (jobs.Any(j => j != null && j.running)) yield return null;
            }
            else if (_endRoundData.IsHOScene && enableRewards) {
                EnableRewardsTitle();
            }
        }

        /// <summary>
        /// Random rewards fly in first, then puzzle energy, and then the stage-five clip plays.
        /// </summary>
        private IEnumerator PlayStageFive() {
            yield return StartCoroutine(ShowRandomRewards());

            yield return StartCoroutine(ShowPuzzleRewards());

            yield return StartCoroutine(animation.PlayAnimationRoutine(animation.GetClip(STAGE_FIVE_CLIP), true, () => _skipAnimations));
        }

        /// <summary>
        /// The rewards panel is hidden and the stage-six clip plays only when there are no
        /// non-badge rewards to show. For HO scenes both task and random rewards count; otherwise
        /// only task rewards count, so a puzzle round without a task always takes this branch.
        /// </summary>
        private IEnumerator PlayStageSix() {
            bool hasTaskReward = false;

            if (_endRoundData.HasTask) {
                hasTaskReward = _endRoundData.Task.Rewards.Where(r => r.Type != PlayerItem.Badge).ToList().Count > 0;
            }

            if (_endRoundData.IsHOScene) {
                bool hasRandomReward = _endRoundData.HOGameModel.Rewards.Where(r => r.Type != PlayerItem.Badge).ToList().Count > 0;
                if (!hasTaskReward && !hasRandomReward) {
                    _rewards.SetActive(false);
                    yield return StartCoroutine(animation.PlayAnimationRoutine(animation.GetClip(STAGE_SIX_CLIP), true, () => _skipAnimations));
                }
            }
            else {
                if (!hasTaskReward) {
                    _rewards.SetActive(false);
                    yield return StartCoroutine(animation.PlayAnimationRoutine(animation.GetClip(STAGE_SIX_CLIP), true, () => _skipAnimations));
                }
            }
        }

        /// <summary>
        /// Slots are enabled before the animation plays, so each fly-in has a visible target; the
        /// animation gets no start or end callbacks.
        /// </summary>
        private IEnumerator ShowRandomRewards() {
            if (_randomRewardsList.Count > 0) {
                foreach (var pair in _randomRewardsList) {
                    EnableReward(pair.Key);
                }
                _randomRewardAnimation.gameObject.SetActive(true);
                yield return _randomRewardAnimation.Play(_randomRewardsList, false, null, null);
            }
        }

        private void EnableRewardsTitle() {
            _rewardsTitle.enabled = true;
        }

        /// <summary>
        /// Picks the HO scene's completion text or the task-completed text for both labels.
        /// </summary>
        private void InitializeHOSceneData() {
            string text;
            if (_endRoundData.IsHOScene) {
                text = Localization.GetText(_endRoundData.HOGameModel.Scene.CompleteId, true).ToLocalUpper(CultureInfo);
                _sceneOrTaskMasteryLabel.text = text;
            }
            else {
                text = Localization.GetText("taskcompletedtitle", true).ToLocalUpper(CultureInfo);
                _sceneOrTaskMasteryLabel.text = text;
            }
            _sceneOrTaskLabel.text = text;
        }

        /// <summary>
        /// A task round shows the task-completed title in all three labels. Otherwise the scene's
        /// completion name goes in two labels and the scene-completed text in the third.
        /// </summary>
        private void InitializeTaskData() {
            string text;
            if (_endRoundData.HasTask) {
                text = Localization.GetText("taskcompletedtitle", true).ToLocalUpper(CultureInfo);
                _sceneOrTaskMasteryLabel.text = text;
                _sceneOrTaskLabel.text = text;
                _sceneOrTaskCompleted.text = Localization.GetText("taskcompletedtitle", true).ToLocalUpper(CultureInfo);
            }
            else {
                text = Localization.GetText(_endRoundData.HOGameModel.Scene.CompleteId, true).ToLocalUpper(CultureInfo);
                _sceneOrTaskMasteryLabel.text = text;
                _sceneOrTaskLabel.text = text;
                _sceneOrTaskCompleted.text = Localization.GetText("endroundscene.stage1.scenecompletedlabel", true).ToLocalUpper(CultureInfo);
            }
        }

        /// <summary>
        /// For puzzles the energy counter first shows the puzzle's base energy reward as "x" plus
        /// the amount.
        /// </summary>
        private void InitializePuzzleData() {
            if (_endRoundData.IsPuzzle) {
                var startEnergy = _endRoundData.PuzzleGameModel.EnergyReward;
                
                UpdateAdditionalAmount(startEnergy);
            }
        }

        /// <summary>
        /// Target slots are enabled here only when more than one slot is filled; with a single
        /// slot, the puzzle energy slot is not enabled by this method. The start and end callbacks
        /// move the two counters one unit at a time.
        /// </summary>
        private IEnumerator ShowPuzzleRewards() {
            if (_puzzleRewardsList.Count > 0) {
                if (_numberOfRewards > 1) {
                    foreach (var pair in _puzzleRewardsList) {
                        EnableReward(pair.Key);
                    }
                }

                _puzzleRewardAnimation.gameObject.SetActive(true);
                yield return _puzzleRewardAnimation.Play(_puzzleRewardsList, true, StartedPuzzleRewardAnimation, EndedPuzzleRewardAnimation);
            }
        }

        /// <summary>
        /// Clones the source image under the same parent and at the same anchored position, so each
        /// clone starts on top of the source. The source object must carry an ExtraRewardImage
        /// component.
        /// </summary>
        private ExtraRewardImage CreateEnergyReward(Image prefab) {
            ExtraRewardImage energy = ((GameObject)Instantiate(prefab.gameObject)).GetComponent<ExtraRewardImage>();
            RectTransform rectTransform = energy.GetRectTransform();
            rectTransform.SetParent(prefab.transform.parent);
            // Scale is reset to one after reparenting, so the clone matches the source's size.
            rectTransform.localScale = Vector3.one;
            rectTransform.anchoredPosition = prefab.rectTransform.anchoredPosition;
            return energy;
        }

        /// <summary>
        /// The remaining count drops as each fly-in starts; with 3 extra units, index 0 shows "x2"
        /// and index 2 shows "x0".
        /// </summary>
        private void StartedPuzzleRewardAnimation(int index) {
            UpdateAdditionalAmount(_endRoundData.PuzzleAdditionalEnergy - (index + 1));
        }

        /// <summary>
        /// Each finished fly-in adds one to the target slot's label.
        /// </summary>
        private void EndedPuzzleRewardAnimation(LabelSprite target) {
            UpdateRewardAmount(target);
        }

        private void UpdateAdditionalAmount(int additionalEnergy) {
            _energyAmount.text = "x" + additionalEnergy;
        }

        /// <summary>
        /// Stores the new total and always uses the name-and-amount format, even if the slot came
        /// from a reward type that normally shows only its name.
        /// </summary>
        private void UpdateRewardAmount(LabelSprite sprite, int amount) {
            _puzzleEnergyValue = amount;
            sprite.Label.text = string.Format(REWARD, Localization.GetText(sprite.Reward.LocaKey, true), _puzzleEnergyValue);
        }

        private void UpdateRewardAmount(LabelSprite target) {
            UpdateRewardAmount(target, _puzzleEnergyValue + 1);
        }

        /// <summary>
        /// Returns the first slot holding an Energy reward and refreshes its label and icon. If
        /// there is none, it fills the next free slot with a 0-energy reward, e.g. with 2 slots
        /// filled it returns 2 and _numberOfRewards becomes 3.
        /// </summary>
        private int CheckOrCreateEmptyEnergy() {
            for (int i = 0; i < _rewardSprites.Length; i++) {
                if (_rewardSprites[i].Reward != null && _rewardSprites[i].Reward.Type == PlayerItem.Energy) {
                    SetupReward(i, _rewardSprites[i].Reward);
                    return i;
                }
            }
            SetupReward(_numberOfRewards, new Reward(PlayerItem.Energy, 0));
            _numberOfRewards++;
            return _numberOfRewards - 1;
        }

        /// <summary>
        /// Names the scene on the mastered bar and shows the bar in place of the mastery panel.
        /// </summary>
        private void ShowMasteredBar() {
            _masteryBarSceneName.Localize(_endRoundData.HOGameModel.Scene.CompleteId);
            _masteryPanel.SetActive(false);
            _masteryBar.SetActive(true);
        }

        /// <summary>
        /// Public and may be called at any time after SetupEndRound. The flag affects every clip
        /// that polls it, and the reward animations are told to skip at once.
        /// </summary>
        public void SkipAnimations() {
            _skipAnimations = true;
            SkipRandomRewardsAnimations();
            SkipPuzzleAnimations();
        }

        private void SkipRandomRewardsAnimations() {
            // Checks the component's enabled flag, not whether its GameObject is active.
            if (_endRoundData.IsHOScene && _randomRewardAnimation.enabled) {
                _randomRewardAnimation.SkipAnimation();
            }
        }

        /// <summary>
        /// Jumps the counters to their final state: the remaining count becomes "x0" and the slot
        /// shows its stored reward plus all extra units, e.g. 5 + 3 = 8. Because it starts from
        /// Reward.Value rather than _puzzleEnergyValue, fly-ins that already finished are not
        /// counted twice.
        /// </summary>
        private void SkipPuzzleAnimations() {
            if (_endRoundData.IsPuzzle && _additionalEnergy > 0 && _puzzleRewardAnimation.enabled) {
                _puzzleRewardAnimation.SkipAnimation();
                UpdateAdditionalAmount(0);
                UpdateRewardAmount(_rewardSprites[_puzzleTargetIndex], (_rewardSprites[_puzzleTargetIndex].Reward.Value + _additionalEnergy));
            }
        }
    }
}

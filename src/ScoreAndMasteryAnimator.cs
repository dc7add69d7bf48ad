/*
 * Plays the end-of-round score and mastery animations. Init must run before Unity calls Start,
 * because Start launches two coroutines that read what Init stores. One coroutine counts the score
 * up in the total or high-score label; the other fills the mastery bar level by level. IsAnimating
 * turns false only when the mastery coroutine ends. SkipAnimations speeds both up mid-run, because
 * they reread ScoreAnimationDuration on every frame.
 */
using UnityEngine;
using System.Collections;
using Alsanor.HiddenGame.Model.Player.Progress;
using UnityEngine.UI;
using System;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.Localization;

public class ScoreAndMasteryAnimator : MonoBehaviour
{
    [SerializeField]
    private Text _totalScoreLabel;
    [SerializeField]
    private Text _highScoreLabel;
    [SerializeField]
    private Image [] _masteryIcons;
    [SerializeField]
    private Sprite _masterySprite;
    [SerializeField]
    private Text _masteryBarLabel;
    [SerializeField]
    private Image _masteryProgressBar;


    public float ScoreAnimationDuration { set; get; }
    /// <summary>
    /// The time elapsed since the score count started.
    /// </summary>
    public float ElapsedTime
    {
        get { return Time.time - _startedAnimationTime; }
    }

    private HOGameModel _hoGameModel;
    private Action<bool> _playScoreSound;
    public bool IsAnimating = false;
    private float _startedAnimationTime;
    private bool _isHighScore;

    public void Init(HOGameModel hoGameModel, Action<bool> playScoreSoundCallback, float animsDuration, bool isHighScore)
    {
        _hoGameModel = hoGameModel;
        // += adds to any callback already held, so calling Init twice makes each sound toggle run
        // twice.
        _playScoreSound += playScoreSoundCallback;
        ScoreAnimationDuration = animsDuration;   
        _isHighScore = isHighScore;
        IsAnimating = true;
    }
    // Use this for initialization
    void Start()
    {
        AnimateTotalScore();
    }

    public void AnimateTotalScore()
    {
        StartCoroutine(AnimateScoreLabel(_isHighScore ? _highScoreLabel : _totalScoreLabel, _hoGameModel.LastPlayScore));
        StartCoroutine(AnimateMastery());
    }

    private IEnumerator AnimateScoreLabel(Text label, int score)
    {
        _playScoreSound.Invoke(true);
        int currentScore = 0;
        _startedAnimationTime = Time.time;
        while (currentScore < score)
        {
            label.text = string.Format("{0:n0}", currentScore);
            // The step per frame is the share of the score that dt covers, with a minimum of 1.
            // For example, score 10000, duration 2 s and dt 0.016 s give 80 per frame, about 2 s
            // in all.
            currentScore += Mathf.Max(1, (int)(score * Time.deltaTime / ScoreAnimationDuration));

            yield return null;
        }
		// The loop can overshoot, so the exact score is written at the end. A score of 0 or less
		// skips the loop but still turns the sound on and off.
		label.text = string.Format ("{0:n0}", score);
        _playScoreSound.Invoke(false);
    }

    private IEnumerator AnimateMastery()
    {
        SceneProgress sceneProgress = _hoGameModel.Scene.Progress;
        // Levels run from StartingMastery up to the current mastery inclusive, and the bar starts
        // from its present fillAmount, not from 0.
        for (int i = _hoGameModel.StartingMastery; i <= sceneProgress.Mastery; i++) {
            if (i == _hoGameModel.Scene.MaxPossibleMastery)
            {
                _masteryProgressBar.fillAmount = sceneProgress.ProgressToNextMastery;
            }
            else
            {
                // Earlier levels fill to 1 and the current level fills to its partial progress.
                // For example, start 1, mastery 2 and progress 0.4 fill level 1 fully, light icon
                // 1, reset the bar, then fill it to 0.4.
                float progressBarUpperLimit = i < sceneProgress.Mastery ? 1 : sceneProgress.ProgressToNextMastery;
                while (_masteryProgressBar.fillAmount < progressBarUpperLimit) 
                {
                    _masteryProgressBar.fillAmount = Mathf.Min(_masteryProgressBar.fillAmount + (Time.deltaTime / ScoreAnimationDuration), progressBarUpperLimit);
                    yield return null;
    
                    if (_masteryProgressBar.fillAmount >= 1f)
                    {
                    
                        // Icons are indexed by mastery level, so the array needs an entry for each
                        // level that fills completely.
                        _masteryIcons[i].sprite = _masterySprite;
                        yield return StartCoroutine(_masteryIcons[i].animation.PlayAnimationRoutine(_masteryIcons[i].animation.GetClip(_masteryIcons [i].animation.clip.name), true, () => { return _skipAnimations; }));
                        _masteryProgressBar.fillAmount = 0f;
                        break;
                    }
                }
            }
        }

        SetMasteryBarLabel();
        IsAnimating = false;
    }

    private void SetMasteryBarLabel()
    {
        SceneProgress sceneProgress = _hoGameModel.Scene.Progress;
        if (sceneProgress.Completed)
        {
            _masteryBarLabel.text = Localization.GetText("sceneinfo.labelmaxmastery");
        }
        else
        {
            _masteryBarLabel.text = string.Format(Localization.GetText("sceneinfo.panelprogress.progressscore.labelprogressscore"), sceneProgress.PointsToNextMastery);
        }
    }

    private bool _skipAnimations;
    public void SkipAnimations()
    {
        _skipAnimations = true;
        // At 0.01 s the per-frame steps become many times a full bar or the full score, so both
        // coroutines finish within about a frame. The flag is read by the predicate passed to the
        // icon animation.
        ScoreAnimationDuration = 0.01f;
	}

}

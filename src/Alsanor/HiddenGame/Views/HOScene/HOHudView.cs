/*
 * Drives the hidden-object HUD: the found-item word slots, the multiplier bar, the pause popup and
 * the clue-found popup. Button presses and screen taps become the signals declared below. A clue
 * runs in stages. ShowClueFoundEffect stores the clue, id and callback, and arms a tap to OnSkip.
 * OnSkip, or a direct call to ShowClueFoundMenu, opens the menu and rearms the tap to
 * CompleteClueFound. That starts HideClueFoundMenuRoutine, which finishes only if no newer clue
 * replaced _currentClue. Both popups share the HUDPause clip, which runs forward when a popup
 * opens and backward when it closes.
 */
using UnityEngine;
using System.Collections;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using strange.extensions.signal.impl;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Player.Setting;

namespace Alsanor.HiddenGame.Views.HOScene {

public class HOHudView : BaseView
{
    private const string ANIMATION_APPEAR    = "ClueFoundAppear";
    private const string ANIMATION_DISAPPEAR = "ClueFoundDissappear";
    private const string ANIMATION_HUD_PAUSE = "HUDPause";

    [Inject] public HOGameModel HOGameModel{ get; set; }

    public Text[] _itemSlots;
    public GameObject randomRewardSlot;
    
    [SerializeField] Image _multiplierBar;
    [SerializeField] public Button _pauseButton;
    [SerializeField] Alsanor.HiddenGame.Views.Puzzle.PuzzlePopupView _pauseView;
    [SerializeField] ClueFoundView _clueFoundView;

    internal Signal<bool>   PauseStateChangeSignal  = new Signal<bool>();
    internal Signal         SkipClueFoundEffectSignal = new Signal();
    internal Signal         ClueFoundCompleted      = new Signal();
    internal Signal         QuitSignal              = new Signal();

    private System.Action<string> _clueFoundCallback;
    private string _hiddenObjectId;

    private Clue _currentClue;

	protected override void Start ()
    {
        base.Start();

        _multiplierBar.fillAmount = 0.0f;
        _pauseButton.onClick.AddListener( () => PauseStateChangeSignal.Dispatch(true) );
        
        // Both popups start hidden with no animation, so the HUD clip is set straight to time 0,
        // its closed pose.
        TogglePopupMenu(_pauseView, false, false);
        _pauseView.ContinueButtonClickedSignal.AddListener( () => PauseStateChangeSignal.Dispatch(false) );
        _pauseView.QuitButtonClickedSignal.AddListener( () => QuitSignal.Dispatch() );
        
        TogglePopupMenu(_clueFoundView, false, false);
	}

    public void TogglePauseMenu(bool status, bool animate = true)
    {
        TogglePopupMenu(_pauseView, status, animate);
    }

    /// <summary>
    /// Stops the clip, then picks the play direction from status. When animating, time starts at
    /// the end opposite to where it will stop (0 going forward, 1 going back), so the whole clip
    /// plays. Without animation it is placed at the end it would reach, so the Blend at full weight
    /// with zero fade shows that pose at once.
    /// </summary>
    void TogglePopupMenu(BaseView view, bool status, bool animate, bool hideHud = true)
    {
        if(view != null)
            view.gameObject.SetActive(status);

        animation.Stop(ANIMATION_HUD_PAUSE);

        animation[ANIMATION_HUD_PAUSE].speed = status ? 1 : -1;
        if(hideHud)
        {
            if(animate)
                animation[ANIMATION_HUD_PAUSE].normalizedTime = (status) ? 0 : 1;
            else
                animation[ANIMATION_HUD_PAUSE].normalizedTime = (status) ? 1 : 0;

            animation.Blend(ANIMATION_HUD_PAUSE, 1, 0);
        }
    }

    public void UpdateMultiplierBar(float currentValue)
    {
        if(_multiplierBar != null)
            _multiplierBar.fillAmount = 1.0f - currentValue;
    }
    public void UpdateItems(string[] itemTexts)
    {
        gameObject.SetActive(true);

        // Only the shorter of the two arrays is walked, and extra slots keep their old text. A
        // null entry hides that slot's text and the first Image found on the slot's parent or
        // below it, instantly and regardless of time scale.
        for (int i = 0; i < _itemSlots.Length && i < itemTexts.Length ; i++)
        {
            bool hasText = itemTexts[i] != null;
            _itemSlots[i].CrossFadeAlpha(hasText ? 1 : 0, 0, true);
            _itemSlots[i].transform.parent.GetComponentsInChildren<Image>(true)[0].CrossFadeAlpha(hasText ? 1 : 0, 0, true);
            
            // The drop clip is rewound and replayed only when a non-null text differs from what
            // the slot shows, e.g. "Key" to "Lamp" but not "Key" to "Key".
            if (hasText && _itemSlots[i].text != itemTexts[i])
            {
                _itemSlots[i].transform.parent.animation["WordDrop"].normalizedTime = 0.0f;
                _itemSlots[i].transform.parent.animation.Play("WordDrop");
            }

            _itemSlots[i].text = hasText ? itemTexts[i] : string.Empty;
        }
    }

    public void ShowClueFoundEffect(HOItemFoundAnimationInfo info, System.Action<string> callback)
    {
        _clueFoundView.StartClueFoundEffect();
        // The text is looked up with the key made of the scene CompleteId, a dot, then the clue
        // Id.
        _clueFoundView.SetupClue( Model.Localization.Localization.GetText(HOGameModel.Scene.CompleteId + "." + info.clue.Id, true), info.clue.Sprite, (int) info.clue.AnimationType );

        _hiddenObjectId = info.ho.Id;

        // Replacing _currentClue makes any HideClueFoundMenuRoutine still waiting for an earlier
        // clue stop without calling back.
        _currentClue = info.clue;
        _clueFoundCallback = callback;

        // Dropping a CompleteClueFound listener left from an earlier clue keeps one tap from both
        // skipping and completing.
        _clueFoundView.ScreenTappedSignal.RemoveListener(CompleteClueFound);
        _clueFoundView.ScreenTappedSignal.AddListener(OnSkip);
    }

    void OnSkip()
    {
        // Unhooked first so a second tap during the skip does not run it again.
        _clueFoundView.ScreenTappedSignal.RemoveListener(OnSkip);
        _clueFoundView.SkipAnimation();
        SkipClueFoundEffectSignal.Dispatch();
        ShowClueFoundMenu();
    }

    public void ShowClueFoundMenu()
    {
        // Guards against opening twice, which would rewire the tap listener and replay the appear
        // clip.
        if(_clueFoundView.IsPopupActive)
            return;

        // OnSkip is removed here too because the menu can be opened directly without a tap.
        _clueFoundView.ScreenTappedSignal.RemoveListener(OnSkip);
        _clueFoundView.ScreenTappedSignal.AddListener(CompleteClueFound);

        _clueFoundView.ShowFrame(true);
        animation.Play(ANIMATION_APPEAR);
        TogglePopupMenu(null, true, true);
    }

    void CompleteClueFound()
    {
        _clueFoundView.ScreenTappedSignal.RemoveListener(CompleteClueFound);
        StartCoroutine(HideClueFoundMenuRoutine());
    }

    IEnumerator HideClueFoundMenuRoutine()
    {
        // The clue is captured so the routine can tell whether a new clue arrived while the
        // disappear clip played.
        Clue clue = _currentClue;
        animation.Play(ANIMATION_DISAPPEAR);
        while(animation.IsPlaying(ANIMATION_DISAPPEAR) && clue == _currentClue)
        {
            yield return null;
        }
        if(clue == _currentClue)
        {
            // Order: the HUD is restored, the game unpaused and completion signalled, then the
            // frame is hidden and the callback gets the hidden object id stored by
            // ShowClueFoundEffect.
            TogglePopupMenu(null, false, true);
            PauseStateChangeSignal.Dispatch(false);

            ClueFoundCompleted.Dispatch();

            _clueFoundView.ShowFrame(false);
            if(_clueFoundCallback != null)
            {
                _clueFoundCallback(_hiddenObjectId);
            }
        }
    }

    public void SetupRandomRewards(int randomRewardCount)
    {
        // A count of zero makes the slot view destroy itself.
        randomRewardSlot.GetComponent<HORandomRewardSlotView>().Setup(randomRewardCount);
    }
}
}

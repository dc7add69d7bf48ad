/*
 * Displays one episode on the global map. From the episode manager and the episode's progress it
 * picks one of five states, then shows the matching panel, badge count and gate button text.
 * Clicks on the cell's button become a signal carrying the episode id. SetupCell needs
 * EpisodeProgress to be set first, and UpdateCell can be called again later to refresh the panels.
 */
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.EpisodeGate;
using strange.extensions.mediation.impl;
using ModestTree;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Views.GlobalMap
{
	public class GlobalMapEpisodeCell : View
	{
		/// <summary>
		/// Filled with badges earned and total badges, e.g. 3 and 10 give "3 / 10".
		/// </summary>
		private const string MASTERY_STATUS = "{0} / {1}";

		[SerializeField] private Button _buttonEpisode = null;
		[SerializeField] private Text _textEpisodeTitle = null;
		[SerializeField] private Image _imageEpisodeIcon = null;
		[SerializeField] private Text _textMasteryStatus = null;
		[SerializeField] private Text _gateButton = null;

		[SerializeField] private GameObject _gameObjectPanelMastered = null;
		[SerializeField] private GameObject _gameObjectPanelEpisodeGate = null;
		[SerializeField] private EpisodeGateTimerView _episodeGateTimer = null;
		[SerializeField] private GameObject _gameObjectPanelLocked = null;
		[SerializeField] private GameObject _gameObjectPanelInProgress = null;
		[SerializeField] private GameObject _gameObjectPanelBonusTasks = null;

		private CanvasGroup _canvasGroup;
		private RectTransform _rectTransform;
		/// <summary>
		/// Read only when the state is EpisodeGateActive, which is also the only case in which
		/// DefineEpisodeState refreshes it.
		/// </summary>
		private EpisodeGateState _gateState;

		public LayoutElement layoutElement;
		public CellState EpisodeState;

		public Signal<string> EpisodeButtonClickedSignal = new Signal<string>();

		public enum CellState
		{
			Locked,
			EpisodeGateActive,
			InProgress,
			Finished,
			Mastered
		}

		public EpisodeProgress EpisodeProgress { get; set; }

		public bool Active
		{
			get { return _buttonEpisode.gameObject.activeSelf; }
			set { _buttonEpisode.gameObject.SetActive(value); }
		}

		public RectTransform RectTransform
		{
			get { return _rectTransform; }
		}

		protected override void Awake()
		{
			base.Awake();
			_rectTransform = GetComponent<RectTransform>();
			_canvasGroup = GetComponent<CanvasGroup>();
		}

		public void SetupCell(IEpisodeManager episodeManager, ILoaderService loaderService)
		{
			// The map's mediator sets the cells up when the context starts, which can be before their Awake.
			_canvasGroup = GetComponent<CanvasGroup>();
			// The episode index counts from zero, so the first episode's title gets 1.
			_textEpisodeTitle.text = Localization.GetFormattedText("globalmap.textepisodecelltitle", episodeManager.GetEpisodeIndex(EpisodeProgress.Id) + 1);
			loaderService.LoadGlobalMapIcon(EpisodeProgress.Id, LoadGlobalMapIconCallback);
			_buttonEpisode.onClick.AddListener(() => EpisodeButtonClickedSignal.Dispatch(EpisodeProgress.Id));
			UpdateCell(episodeManager);
		}

		public void UpdateCell(IEpisodeManager episodeManager)
		{
			DefineEpisodeState(episodeManager);

			_gameObjectPanelLocked.SetActive(EpisodeState == CellState.Locked);
			_gameObjectPanelEpisodeGate.SetActive(EpisodeState == CellState.EpisodeGateActive);
			// InProgress and Finished share one panel, and both show the badge count.
			_gameObjectPanelInProgress.SetActive(EpisodeState == CellState.InProgress || EpisodeState == CellState.Finished);
			_gameObjectPanelMastered.SetActive(EpisodeState == CellState.Mastered);
			_gameObjectPanelBonusTasks.SetActive(ShouldDisplayBonusTasksPanel(episodeManager));

			if (EpisodeState == CellState.InProgress || EpisodeState == CellState.Finished)
			{
				_textMasteryStatus.text = string.Format(MASTERY_STATUS, EpisodeProgress.BadgesEarned, EpisodeProgress.TotalBadges);
			}

			// Only locked cells stop taking input; a gated cell stays interactable.
			_canvasGroup.interactable = EpisodeState != CellState.Locked;

			if (EpisodeState == CellState.EpisodeGateActive)
			{
				switch (_gateState.state)
				{
					case EpisodeGateState.State.EpisodeNotReleased:
						_gateButton.text = Localization.GetText("globalmap.textepisodecell.button.notreleased", true).ToLocalUpper(Localization.GetCultureInfo());
						break;
					case EpisodeGateState.State.EarlyAccessAvailable:
						_gateButton.text = Localization.GetText("globalmap.textepisodecell.button.earlyaccess", true).ToLocalUpper(Localization.GetCultureInfo());
						break;
					default:
						_gateButton.text = Localization.GetText("globalmap.textepisodecell.button.playnow", true).ToLocalUpper(Localization.GetCultureInfo());
						break;
				}
			}
		}

		public bool ShouldDisplayBonusTasksPanel(IEpisodeManager episodeManager)
		{
			return episodeManager.ShouldDisplayBonusTasksPanel(EpisodeProgress.Id);
		}
	
		public void UpdateEpisodeGateTimer(System.TimeSpan time)
		{
			_episodeGateTimer.SetTime(time);
		}

		private void DefineEpisodeState(IEpisodeManager episodeManager)
		{
			// Order of checks: previous episode neither finished nor skipped gives Locked.
			// Previous done but this one not unlocked gives EpisodeGateActive. Unlocked but
			// neither finished nor skipped gives InProgress. Finished or skipped gives Mastered
			// only when all scenes are mastered and SceneProgress has entries, and Finished
			// otherwise.
			if (episodeManager.PreviousEpisodeFinishedOrSkipped(EpisodeProgress.Id))
			{
				if (episodeManager.EpisodeUnlocked(EpisodeProgress.Id))
				{
					if (EpisodeProgress.IsFinished || EpisodeProgress.IsSkipped)
					{
						if (EpisodeProgress.MasteredAllScenes && !EpisodeProgress.SceneProgress.IsNullOrEmptyCollection())
						{
							EpisodeState = CellState.Mastered;
						}
						else
						{
							EpisodeState = CellState.Finished;
						}
					}
					else
					{
						EpisodeState = CellState.InProgress;
					}
				}
				else
				{
					EpisodeState = CellState.EpisodeGateActive;
					_gateState = episodeManager.GetEpisodeGateState();
				}
			}
			else
			{
				EpisodeState = CellState.Locked;
			}
		}

		private void LoadGlobalMapIconCallback(Sprite sprite)
		{
			// The loaded sprite replaces the icon only if it is not null and the image already has
			// a sprite.
			if (sprite != null && _imageEpisodeIcon != null && _imageEpisodeIcon.sprite != null)
			{
				_imageEpisodeIcon.sprite = sprite;
			}
		}
	}
}

/*
 * Renders one scene's info panel: background layers, title, mastery stars and progress pointer,
 * highscore and energy cost. It reports every button click and swipe to its mediator as a button
 * name on ButtonClickedSignal. A scene switch builds the new background in a second container
 * placed beside the current one and tweens both sideways with DOTween. When the tween ends, the
 * two containers swap roles and the info panel is refilled. PlayShownAnimation plays one clip
 * forwards to show the panel or backwards to hide it, and toggles swipe input and the investigate
 * button with it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.UguiExtensions;

namespace Alsanor.HiddenGame.Views.SceneInfo
{
	public class SceneInfoView : BaseView
	{
		/// <summary>
		/// Seconds taken by the sideways background slide between scenes.
		/// </summary>
		const float ANIMATION_DURATION = .5f;
		public ProgressBar progressScore;
		public Text labelTitle;
		public Text labelProgressScore;
		public Text labelHighscoreValue;
		public Text labelEnerygyRequired;
		public Transform layoutStars;
		public Transform layoutItems;
		public Button buttonInvestigate;
		public Button buttonClose;
		public Button buttonNextScene;
		public Button buttonPreviousScene;
		public RectTransform mainBackgroundContainer;
		public RectTransform moveInBackgroundContainer;
		public Image imageProgressPointer;

		/// <summary>
		/// Last state passed to PlayShownAnimation; it keeps the clip from replaying when the state
		/// does not change.
		/// </summary>
		bool _shownStatus;
		[SerializeField]
		Animation _animation;
		List<Image> _listStars;
		List<Image> _listItems;

		[SerializeField]
		Sprite _masterySprite;

		[SerializeField]
		Sprite _masteryLockedSprite;

		[SerializeField]
		Sprite _masterySpriteEmpty;

		public Signal<string> ButtonClickedSignal = new Signal<string>();

		/// <summary>
		/// Built once on first use from the children of layoutStars that take part in layout, so
		/// index i is the star for mastery level i; children added later are not picked up.
		/// </summary>
		List<Image> listStars
		{
			get
			{
				if (_listStars == null)
				{
					_listStars = new List<Image>();
					foreach (var item in layoutStars)
					{
						var t = item as Transform;
						if (!t.GetComponent<LayoutElement>().ignoreLayout)
							_listStars.Add(t.GetComponent<Image>());
					}
				}
				return _listStars;
			}
		}

		List<Image> listItems
		{
			get
			{
				if (_listItems == null)
				{
					_listItems = new List<Image>();
					foreach (var item in layoutItems)
					{
						var t = item as Transform;
						_listItems.Add(t.GetComponent<Image>());
					}
				}
				return _listItems;
			}
		}

		protected override void Start()
		{
			base.Start();
			// Each button reports its GameObject name, and the mediator's switch matches on these
			// names.
			buttonInvestigate.onClick.AddListener(() => HandleButtonClicked(buttonInvestigate));
			buttonClose.onClick.AddListener(() => HandleButtonClicked(buttonClose));
			buttonNextScene.onClick.AddListener(() => HandleButtonClicked(buttonNextScene));
			buttonPreviousScene.onClick.AddListener(() => HandleButtonClicked(buttonPreviousScene));
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Detaches the swipe listener in case the view is destroyed while swiping is enabled.
			ScreenSwipedSignal.RemoveListener(SwipeDetected);
		}

		void SwipeDetected(int direction)
		{
			// A positive direction means next scene; zero or negative means previous.
			if (direction > 0)
				HandleButtonClicked(buttonNextScene);
			else
				HandleButtonClicked(buttonPreviousScene);
		}

		public void UpdateView(Scene scene, List<LayerSprite> backgrounds, int delta, float scaleFactor)
		{
			if (delta == 0)
			{
				// delta 0 is a plain refresh: the main container is rebuilt in place and the panel
				// is filled at once.
				mainBackgroundContainer.CreateImagesBelow(backgrounds, true, overwriteParent: true);
				mainBackgroundContainer.transform.localScale = Vector3.one * scaleFactor;
				SetInfoPanel(scene);
			}
			else
			{
				var direction = delta > 0 ? 1 : -1;
				moveInBackgroundContainer.CreateImagesBelow(backgrounds, true, overwriteParent: true);
				moveInBackgroundContainer.transform.localScale = Vector3.one * scaleFactor;
				// Half the main container's width, signed by direction. For example, with width
				// 1000 and delta +1, the new container starts 500 to the right, slides to anchor
				// zero, and the old one slides to -500.
				var x = mainBackgroundContainer.sizeDelta.x / 2.0f * direction;
				moveInBackgroundContainer.transform.localPosition =
					moveInBackgroundContainer.transform.localPosition.ReplaceX(mainBackgroundContainer.transform.localPosition.x + x);
				// Moves the outgoing background to the back of the drawing order.
				mainBackgroundContainer.transform.SetAsFirstSibling();

				Sequence sequence = DOTween.Sequence();
				sequence.Append(moveInBackgroundContainer.DOAnchorPos(Vector2.zero, ANIMATION_DURATION));
				// Inserted at time 0 so both containers move together rather than one after the
				// other.
				sequence.Insert(0, mainBackgroundContainer.DOAnchorPos(new Vector2(-x, 0), ANIMATION_DURATION));
				// Texts and stars change only once the slide ends.
				sequence.OnComplete(() => SceneSwitchAnimationComplete(scene));
			}
		}

		void SetInfoPanel(Scene scene)
		{
			buttonNextScene.gameObject.SetActive(!scene.IsLastScene);
			buttonPreviousScene.gameObject.SetActive(!scene.IsFirstScene);
			labelTitle.Localize(scene.CompleteId);

			progressScore.Progress = scene.Progress.ProgressToNextMastery;
			labelProgressScore.text = GetMasteryProgressText(scene.Progress);
			// "n0" groups thousands and shows no decimals.
			labelHighscoreValue.text = scene.Progress.Highscore.ToString("n0");
			SetupMasteryIcons(scene.Progress.Mastery, scene.MaxPossibleMastery);

			labelEnerygyRequired.text = scene.EnergyCost.ToString();

			// The pointer is positioned after the end of the frame so it reads star positions
			// after layout has run.
			StartCoroutine(SetProgressPointerRoutine(scene));
		}

		void SceneSwitchAnimationComplete(Scene scene)
		{
			// Swapping makes the on-screen container the main one, so the next switch builds into
			// the one that just slid away.
			var t = mainBackgroundContainer;
			mainBackgroundContainer = moveInBackgroundContainer;
			moveInBackgroundContainer = t;
			SetInfoPanel(scene);
		}

		string GetMasteryProgressText(SceneProgress sceneProgress)
		{
			// A completed scene shows the max-mastery text instead of the points still needed.
			if (sceneProgress.Completed)
				return Localization.GetText("sceneinfo.labelmaxmastery");
			return string.Format(Localization.GetText("sceneinfo.panelprogress.progressscore.labelprogressscore"),
			                                      sceneProgress.PointsToNextMastery);
		}

		IEnumerator SetProgressPointerRoutine(Scene scene)
		{
			yield return new WaitForEndOfFrame();
			// At maximum mastery the pointer is hidden. Otherwise, it moves over the star for the
			// next level, shifted right by half that star's width, and keeps its own y. For
			// example, mastery 2 targets listStars[2].
			imageProgressPointer.gameObject.SetActive(scene.Progress.Mastery < scene.MaxPossibleMastery);
			if (scene.Progress.Mastery < scene.MaxPossibleMastery)
			{
				var star = listStars[scene.Progress.Mastery].rectTransform;
				var pos = (Vector3)star.anchoredPosition;
				pos.x += star.rect.width / 2; //rect width of the target
				pos.y = imageProgressPointer.rectTransform.anchoredPosition.y;

				imageProgressPointer.rectTransform.anchoredPosition = pos;
			}
		}

		void SetupMasteryIcons(int mastery, int maxPossibleMastery)
		{
			// For example, with mastery 1, maximum 3 and five stars: filled, empty, empty, then no
			// sprite for the last two.
			for (int i = 0; i < listStars.Count; i++)
			{
				if (i < mastery)
					listStars[i].sprite = _masterySprite;
				else
					listStars[i].sprite = _masterySpriteEmpty;

				// clear the sprite of stars beyond the reachable mastery
				if (i >= maxPossibleMastery)
					_listStars[i].sprite = null;
			}
		}

		void HandleButtonClicked(Button button)
		{
			ButtonClickedSignal.Dispatch(button.name);
		}

		public void PlayShownAnimation(bool status)
		{
			if (_shownStatus != status)
			{
				// Hiding runs the same clip at speed -1 from its end, so it plays backwards.
				_animation[_animation.clip.name].speed = status ? 1 : -1;
				_animation[_animation.clip.name].normalizedTime = (status ? 0 : 1);
				_animation.Play();
			}
			// Swipe and investigate are updated even when the state is unchanged.
			EnableSwipeInput(status);
			EnableInvestigateButton(status);
			_shownStatus = status;
		}

		public void EnableSwipeInput(bool status)
		{
			if (status)
			{
				SwipeEnabled = true;
				ScreenSwipedSignal.AddListener(SwipeDetected);
			}
			else
			{
				SwipeEnabled = false;
				ScreenSwipedSignal.RemoveListener(SwipeDetected);
			}
		}

		public void EnableInvestigateButton(bool status)
		{
			// Turns the Button component on or off, which lets or stops clicks reaching it.
			buttonInvestigate.enabled = status;
		}
	}
}

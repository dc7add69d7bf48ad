/*
 * Drives the scene info panel from game signals. ShowSceneInfoSignal stores the chosen scene and
 * loads its background asynchronously, and the loaded layers go to SceneInfoView, which slides the
 * panel in if it is not already shown. The panel's buttons close it, start play, or step to the
 * adjacent playable scene, and each step loads that scene's background with a slide direction.
 * MoveMenu keeps the shown animation, sound, swipe-input listener and back-button handler in step
 * with movedIn. While the item shop is open over the panel, swiping is switched off, and it is
 * restored when the shop closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.mediation.impl;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Model.UI;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views;
using Alsanor.HiddenGame.Views.MainMenu;
using Alsanor.HiddenGame.Views.SceneInfo;

namespace Alsanor.HiddenGame.Views.SceneInfo
{
	public class SceneInfoMediator : Mediator, IMainMenuSubviewShown
	{
//models
		private Scene selectedScene;

		/// <summary>
		/// True between MoveMenu(true) and MoveMenu(false); it decides whether a finished
		/// background load slides the panel in, and whether other subviews or the item shop affect
		/// it.
		/// </summary>
		private bool movedIn;

		//signals
		[Inject]
		public ShowSceneInfoSignal ShowSceneInfoSignal { get; set; }

		[Inject]
		public new SceneInfoView View { get; set; }

		[Inject]
		public TryPlayHOSceneSignal TryPlayHOSceneSignal { get; set; }

		[Inject]
		public Model.Player.Progress.Player Player { get; set; }

		[Inject]
		public MainMenuSubviewShownSignal MainMenuSubviewShownSignal { get; set; }

		[Inject]
		public ShowEpisodeMapSignal ShowEpisodeMapSignal { get; set; }

		[Inject]
		public ILoaderService LoaderService { get; set; }

		[Inject]
		public PlaySFXSignal PlaySFXSignal { get; set; }

		[Inject]
		public DisableInputSignal DisableInputSignal { get; set; }

		[Inject]
		public CanDoTryDoSignal CanDoTryDoSignal { get; set; }

		[Inject]
		public ShowItemShopSignal ShowItemShopSignal { get; set; }

		[Inject]
		public CloseCurrentMainViewSignal CloseCurrentMainViewSignal { get; set; }

		[Inject]
		public UIFlowModel UIFlowModel { get; set; }

		[Inject]
		public GameState GameState { get; set; }

		public override void OnRegister()
		{
			ShowSceneInfoSignal.AddListener(ShowSceneInfo);
			MainMenuSubviewShownSignal.AddListener(MainMenuSubviewShown);
			CanDoTryDoSignal.AddListener(HandleTryPlaySceneSucessfullyStarted);
			View.ButtonClickedSignal.AddListener(HandleButtonClickedSignal);
			ShowItemShopSignal.AddListener(HandleShowItemShop);
		}

		public override void OnRemove()
		{
			// Listeners that are only added in some states (DisableInput,
			// HandleCloseCurrentMainView) and the back-button handler are also removed here, so
			// teardown covers every state the panel can be in.
			DisableInputSignal.RemoveListener(DisableInput);
			ShowSceneInfoSignal.RemoveListener(ShowSceneInfo);
			MainMenuSubviewShownSignal.RemoveListener(MainMenuSubviewShown);
			CanDoTryDoSignal.RemoveListener(HandleTryPlaySceneSucessfullyStarted);
			View.ButtonClickedSignal.RemoveListener(HandleButtonClickedSignal);
			ShowItemShopSignal.RemoveListener(HandleShowItemShop);
			CloseCurrentMainViewSignal.RemoveListener(HandleCloseCurrentMainView);
			BackButtonView.PopBackButtonHandler(HandleBackButton);
		}

		void HandleBackButton()
		{
			MoveMenu(false);
			BackButtonView.PopBackButtonHandler(HandleBackButton);
		}

		/// <summary>
		/// The one-argument SceneBackgroundLoaded overload passes delta 0, so the view replaces its
		/// background directly without the slide animation.
		/// </summary>
		void ShowSceneInfo(Scene scene)
		{
			selectedScene = scene;
			LoaderService.LoadSceneBackground(scene, SceneBackgroundLoaded);
		}

		void ShowOtherScene(int delta)
		{
			// Stepping before the first scene or past the last does nothing; for example, the
			// first scene with delta -1 returns here.
			if (selectedScene.IsFirstScene && delta < 0 || selectedScene.IsLastScene && delta > 0)
				return;
			// For example, scene 3 with delta 1 looks for a playable scene numbered 4; if none
			// exists, the current selection is kept and nothing loads.
			int newSceneNumber = selectedScene.Number + delta;
			var scene = Player.CurrentEpisode.FindAllItems<Scene>()
			                        .Where(scene2 => scene2.Playable)
			                        .FirstOrDefault(scene2 => scene2.Number == newSceneNumber);
			if (scene == null)
				return;
			// Set before loading so SceneBackgroundLoaded reads the new scene's Expanded flag and
			// passes the new scene to the view.
			selectedScene = scene;

			LoaderService.LoadSceneBackground(selectedScene, sceneBackground => 
				SceneBackgroundLoaded(sceneBackground, delta));
			
		}

		void HandleTryPlaySceneSucessfullyStarted()
		{
			// Once play has started, the investigate button is turned off and the back-button
			// handler is removed.
			View.EnableInvestigateButton(false);
			BackButtonView.PopBackButtonHandler(HandleBackButton);
		}

		void SceneBackgroundLoaded(SceneBackground sceneBackground)
		{
			SceneBackgroundLoaded(sceneBackground, 0);
		}

		void SceneBackgroundLoaded(SceneBackground sceneBackground, int delta)
		{
			// A copy, so appending blocker layers leaves the SceneBackground's own list unchanged.
			var backgroundLayerSprites = new List<LayerSprite>(sceneBackground.BackgroundLayerSprites);
			// Blocker layers are drawn only while the scene is not expanded.
			if (!selectedScene.Progress.Expanded)
				backgroundLayerSprites.AddRange(sceneBackground.BlockerLayerSprites);
			var scaleFactor = AssetFormats.GetAssetScaleFactor(GameConstants.IsBundledEpisode(Player.CurrentEpisodeId)) *
			                 AssetFormats.ZoomIntoHOScene(Player.CurrentEpisodeId);
			View.UpdateView(selectedScene, backgroundLayerSprites, delta, scaleFactor);
			// While the panel is already shown, a load (for example, after a swipe) only updates
			// the view and does not replay the move-in.
			if (!movedIn)
				MoveMenu(true);
		}

		void MoveMenu(bool moveIn)
		{
			View.PlayShownAnimation(moveIn);
			PlaySFXSignal.Dispatch(moveIn ? "journal_in" : "journal_out");
			if (moveIn)
			{
				DisableInputSignal.AddListener(DisableInput);
				// Other subviews receive this type and close; MainMenuSubviewShown here ignores
				// its own type.
				MainMenuSubviewShownSignal.Dispatch(View.GetType());
				BackButtonView.PushBackButtonHandler(HandleBackButton);
			}
			else
			{
				DisableInputSignal.RemoveListener(DisableInput);
				// Moving out hands control back to the episode map.
				ShowEpisodeMapSignal.Dispatch();
				BackButtonView.PopBackButtonHandler(HandleBackButton);
			}
			movedIn = moveIn;
		}

		void HandleButtonClickedSignal(string buttonName)
		{
			switch (buttonName)
			{
				// The case labels are the GameObject names of the view's buttons, which the view
				// dispatches on click.
				case "buttonCloseSceneInfo":
					MoveMenu(false);
					break;
				case "buttonInvestigate":
					// Both tracking origins are set to Map before the play request is dispatched.
					GameState.TrackingStartOfRoundOrigin = 
						GameState.TrackingTaskCompletedOrigin = TrackingOrigin.Map;
					TryPlayHOSceneSignal.Dispatch(selectedScene);
					break;
				case "buttonNextScene":
					ShowOtherScene(1);
					break;
				case "buttonPreviousScene":
					ShowOtherScene(-1);
					break;
			}
		}

		public void MainMenuSubviewShown(Type viewType)
		{
			if (viewType != View.GetType() && movedIn)
				MoveMenu(false);
		}

		void DisableInput(bool disable)
		{
			View.EnableSwipeInput(!disable);
		}

		void HandleShowItemShop(ItemShopProductCategory category)
		{
			if (movedIn)
			{
				// The DisableInput listener is detached so global input toggles cannot turn
				// swiping back on under the shop. Swiping is then turned off directly, and only
				// while the panel is shown.
				CloseCurrentMainViewSignal.AddListener(HandleCloseCurrentMainView);
				DisableInputSignal.RemoveListener(DisableInput);
				DisableInput(true);
			}
		}

		void HandleCloseCurrentMainView()
		{
			// Only the closing of the item shop counts, and the listener is removed then, so it
			// fires once per shop opening; swiping comes back only if the panel is still shown.
			if (UIFlowModel.CurrentMainView.View == MainView.ItemShopScene)
			{
				CloseCurrentMainViewSignal.RemoveListener(HandleCloseCurrentMainView);
				if (movedIn)
				{
					DisableInputSignal.AddListener(DisableInput);
					DisableInput(false);
				}
			}
		}
	}
}

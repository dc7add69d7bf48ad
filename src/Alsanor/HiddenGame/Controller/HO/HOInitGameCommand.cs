/*
 * Builds a hidden-object round for the player's current scene and signals when it is ready to
 * play. Execute copies the starting scene, task and progress values into the shared HOGameModel
 * and picks the task to grind for. It then starts two independent loads, the scene data bundle and
 * the background. The bundle path loads the level additively and picks hidden objects, clues,
 * active objects and rewards from the scene layout. Each load callback sets its own flag, and
 * whichever finishes last dispatches HOSceneSetupSignal and releases the retained command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Player.Setting;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenContent;
using Alsanor.HiddenGame.Model.Localization;

#pragma warning disable 168 // warning CS0168: The variable 'ex' is declared but never used.
#pragma warning disable 219 // warning CS0219: The variable 'a' is assigned but its value is never used.

namespace Alsanor.HiddenGame.Controller.HO
{
	public class HOInitGameCommand : Command
	{
		/// <summary>
		/// Set only at the end of LoadSceneRoutine, after the model is fully filled, so the setup
		/// signal cannot fire on a half-built model.
		/// </summary>
		private bool _hoSceneBundleLoadedAndSetup;
		/// <summary>
		/// Set when the background callback receives a non-null background; it is checked together
		/// with the bundle flag in CheckLoaded.
		/// </summary>
		private bool _hoSceneBackgroundsLoaded;

		[Inject]
		public Player Player { get; set; }

		public Scene Scene { get { return Player.CurrentScene; } }

		[Inject]
		public HOGameModel HOGameModel { get; set; }

		[Inject]
		public ILoaderService LoaderService { get; set; }

		[Inject]
		public HOSceneSetupSignal HOSceneSetupSignal { get; set; }

		[Inject]
		public BonusTasksConfigManager BonusTasksConfigManager { get; set; }

		[Inject]
		public GenericConfigurationManager GenericConfigurationManager { get; set;}

		[Inject]
		public IConfigService ConfigService { get; set;}

		[Inject]
		public ShowDiskErrorPopUpSignal ShowDiskErrorPopUpSignal { get; set; }
		
		/// <summary>
		/// Clue list of the current task when it is a FindClueInSceneTask; any other task, or none,
		/// yields a new empty list, so no clue containers are chosen.
		/// </summary>
		private List<Clue> ActiveCluesInScene {
			get {
				ITask currentTask = Player.CurrentTask;
				if (currentTask is FindClueInSceneTask) {
					return ((FindClueInSceneTask)currentTask).CluesToFind;
				}
				return new List<Clue>();
			}
		}
		
		#region implemented abstract members of Command

		public override void Execute()
		{
            // Keeps the command alive across the asynchronous loads; the matching Release is in
            // CheckLoaded once both loads report success.
            Retain();

			HOGameModel.Scene = Scene;
			HOGameModel.Task = Player.CurrentTask;
			HOGameModel.StartingMastery = Scene.Progress.Mastery;
			HOGameModel.StartingMasteryProgress = Scene.Progress.ProgressToNextMastery;
			HOGameModel.StartingBadges = Scene.Episode.Progress.BadgesToUse;
			HOGameModel.PreviousTotalScore = Scene.Progress.TotalScore;

			// An open puzzle-piece task takes precedence: the task after it becomes the grind
			// target, or null if it has no successors.
			FindPuzzlePiecesTask puzzlePiecesTask = Player.CurrentEpisode.FindOpenTasks<FindPuzzlePiecesTask>().FirstOrDefault();
			// if a puzzle piece task is open in an episode, then that one means the grind chest task
			if (puzzlePiecesTask != null) {
				HOGameModel.TaskToGrindFor = puzzlePiecesTask.SuccedingTasks.FirstOrDefault ();
			}
			// otherwise the first available badge task is the grind chest
			else {
				HOGameModel.TaskToGrindFor = Player.CurrentEpisode.OpenTasks.Where(t => t.BadgesCost > 0)
					.FirstOrDefault ();
			}

			LoadHOScene();
		}

		private void LoadHOScene()
		{
			// Both loads start at once and may complete in either order, which is why completion
			// is tracked with two flags.
			LoaderService.LoadSceneData(Scene, HOSceneBundleLoaded);
            LoaderService.LoadSceneBackground(Scene, HOSceneBackgroundLoaded);
		}

		private void HOSceneBundleLoaded(AssetBundle bundle)
		{
			// A missing bundle shows the disk error popup and throws, so the flag is never set and
			// the setup signal is never sent.
			if (bundle == null) {
				var ex = new Exception("Scene bundle could not be loaded for " + Scene.CompleteId);
				ShowDiskErrorPopUpSignal.Dispatch(ex);
				throw ex;
			}
			Job.make(LoadSceneRoutine(bundle));
		}

		private void SetupRewards()
		{
			CalculateRewards();
			AssignRandomRewardToHiddenObject();
		}

		private void AssignRandomRewardToHiddenObject()
		{
			// Several rewards may pick the same object. A later non-puzzle reward overwrites an
			// earlier one's object id. If no non-clue object exists, no reward object id is
			// assigned.
			var hiddenObjects = HOGameModel.HiddenObjectsToFind
				.Where(obj => !(obj is ClueContainer)) // clues will never get a reward
				.ToList();
			if (hiddenObjects.Count == 0) {
				return;
			}
			foreach (var reward in HOGameModel.Rewards) {
				var randomHiddenObject = hiddenObjects.RandomElement();
				if (reward.Type == PlayerItem.PuzzlePiece) {
					HOGameModel.puzzlePieceRewardObjectId = randomHiddenObject.Id;
				} else {
					HOGameModel.randomRewardObjectId = randomHiddenObject.Id;
				}
			}
		}
		
		/// <summary>
		/// Rolls at most one regular drop plus a possible puzzle-piece drop into
		/// HOGameModel.Rewards, skipping any item type the current task already rewards.
		/// </summary>
		private void CalculateRewards()
		{
			// Rounds whose task skips the completion view get no random rewards at all.
			if (Player.CurrentTask != null && Player.CurrentTask.SkipCompleteView) {
				return;
			}

			if (!HasTaskRewardOfTypes(PlayerItem.EnergyRefill, PlayerItem.Energy)) {
				CalculateReward(Player.RoundsWithoutGettingEnergyReward,
					GenericConfigurationManager.EnergyDropChance,
					GenericConfigurationManager.EnergyDropAmountChance);
			}
			if (!HasTaskRewardOfTypes(PlayerItem.HintToken)) {
				CalculateReward(Player.RoundsWithoutGettingHintReward,
					GenericConfigurationManager.HintDropChance,
					GenericConfigurationManager.HintDropAmountChance);
			}
			if (!HasTaskRewardOfTypes(PlayerItem.Cash)) {
				CalculateReward(Player.RoundsWithoutGettingCashReward,
					GenericConfigurationManager.CashDropChance,
					GenericConfigurationManager.CashDropAmountChance);
			}
			
			// Random entries are removed until one is left, so energy, hint and cash drops compete
			// for a single slot before the puzzle-piece roll adds its own.
			while (HOGameModel.Rewards.Count > 1) {
				HOGameModel.Rewards.RemoveAt(UnityEngine.Random.Range(0, HOGameModel.Rewards.Count));
			}
			
			if (!Player.CurrentEpisode.FindOpenTasks<FindPuzzlePiecesTask>().IsNullOrEmptyEnumerable()) {
				var dropChances = BonusTasksConfigManager.GetDropChancesForEpisodeId(Player.CurrentEpisodeId);
				var dropAmountChances = BonusTasksConfigManager.GetDropAmountChancesForEpisodeId(Player.CurrentEpisodeId);
				CalculateReward(Player.RoundsWithoutGettingPuzzlePieceReward, dropChances, dropAmountChances);
			}
		}
		
		/// <summary>
		/// True when the current task's rewards include any of the given types; false when there is
		/// no current task.
		/// </summary>
		private bool HasTaskRewardOfTypes(params PlayerItem[] rewardTypes) {
			if (Player.CurrentTask == null)
			{
				return false;
			}
			return Player.CurrentTask.Rewards.Any(r => rewardTypes.Contains(r.Type));
		}
		
		/// <summary>
		/// The drop chance grows with rounds without this reward. With chances [5, 10, 20] and 7
		/// rounds, the index is min(2, 7) = 2, so a roll of 0.15 gives 15 &lt;= 20 and a drop.
		/// </summary>
		private void CalculateReward(int roundsWithoutGettingReward, int[] dropChances, List<KeyValuePair<int, Reward>> dropAmountChances)
		{
			var value = UnityEngine.Random.value;

			var index = Mathf.Min(dropChances.Length - 1, roundsWithoutGettingReward);
			var isReward = value * 100 <= dropChances[index]; 
			if (isReward) {
				// Calculate Reward
				var randomValue = UnityEngine.Random.value * dropAmountChances.Select(r => r.Key).Sum();
				// Weighted pick over the keys. With keys 60, 30 and 10 the total is 100; a roll of
				// 75 is above 60, becomes 15 and lands on the second entry.
				foreach (KeyValuePair<int, Reward> item in dropAmountChances)
				{
					if (randomValue <= item.Key) {
						HOGameModel.Rewards.Add(item.Value);
						break;
					}
					randomValue -= item.Key;
				}
			}
		}

		private IEnumerator LoadSceneRoutine(AssetBundle bundle)
		{
			// Waits for the scene to load before the layout root can be found by tag.
			yield return Application.LoadLevelAdditiveAsync(HOGameModel.Scene.CompleteId);
			
			var container = GameObject.FindGameObjectWithTag(Tags.HO_SCENE_ROOT);
			var sceneLayout = container.GetComponent<SceneLayoutComponent>().sceneLayout;
			var hoItemSets = HOConstants.GetHOItemSetsForMastery(Scene.Progress.Mastery, Scene.MaxPossibleMastery);
			var hiddenObjects = new List<HOContainer>();
			
			foreach (var spot in sceneLayout.Spots) {
				if (!hoItemSets.ContainsKey(spot.Set)) {
					continue;
				}
				// Blocked spots only take part once the scene's progress is expanded.
				if (spot.Type == SpotType.Blocked && !Scene.Progress.Expanded) {
					continue;
				}
				// Each spot contributes one random container, using only the set indices allowed
				// at the current mastery that exist on this spot.
				var randomHOSpotIndex = hoItemSets[spot.Set].Where(s => s < spot.HOContainers.Count).RandomElementAt();
				var randomHO = spot.HOContainers[randomHOSpotIndex];
				hiddenObjects.Add(randomHO);
			}
			
			var activeCluesInScene = ActiveCluesInScene;
			// A layout clue container is kept when its item id matches an active clue id,
			// case-insensitively.
			HOGameModel.Clues = sceneLayout.ClueContainers.Where(clueContainer =>
			                                                     activeCluesInScene.Any(clue => clue.Id.EqualsIgnoreCase(clueContainer.GetItemId()))
			                                                    ).ToList();
			
			// Every picked object and every clue is shown in the scene, but only part of the
			// picked objects are chosen to be found.
			HOGameModel.HiddenObjectsToShow = new List<HOContainer>(hiddenObjects);
			HOGameModel.HiddenObjectsToShow.AddRange(HOGameModel.Clues.Cast<HOContainer>());
			// The order matters: ActiveObjects is taken from the list to find, and reward objects
			// are drawn from that same list.
			ProcessObjectsToFind(hiddenObjects);
			ProcessObjectsToActivate();
			SetupRewards();
			
			HOGameModel.Scene.Bundle = bundle;
			
			_hoSceneBundleLoadedAndSetup = true;
			CheckLoaded();
		}

		protected virtual void ProcessObjectsToFind(List<HOContainer> hiddenObjectsSet)
		{
			HOGameModel.HiddenObjectsToFind = new List<HOContainer>();

			// Clues count toward the scene's find target. With a target of 12 and 2 clues, 10
			// random picks are made, each taken out of the set, so no object is listed twice.
			for (int i = Scene.HiddenObjectsToFind - HOGameModel.Clues.Count; i > 0 && hiddenObjectsSet.Count > 0; i--)
			{
				HOGameModel.HiddenObjectsToFind.Add(hiddenObjectsSet.RandomElement(true));
			}

			HOGameModel.HiddenObjectsToFind.AddRange(HOGameModel.Clues.Cast<HOContainer>());
		}

		/// <summary>
		/// The first four objects to find start out active; fewer are active when the list is
		/// shorter.
		/// </summary>
		protected virtual void ProcessObjectsToActivate()
		{
			HOGameModel.ActiveObjects = HOGameModel.HiddenObjectsToFind.Take(4).ToArray();
		}

		private void HOSceneBackgroundLoaded(SceneBackground sceneBackground)
		{
			if (sceneBackground == null) {
				Exception ex = new Exception("SceneBackground could not be loaded for " + Scene.CompleteId);
				ShowDiskErrorPopUpSignal.Dispatch(ex);
				throw ex;
			}
			_hoSceneBackgroundsLoaded = true;
			CheckLoaded();
		}

		/// <summary>
		/// Called by both load callbacks; only the second one to arrive passes the check.
		/// </summary>
		private void CheckLoaded()
		{
			if (_hoSceneBundleLoadedAndSetup && _hoSceneBackgroundsLoaded)
			{
				HOSceneSetupSignal.Dispatch();
				Release();
			}
		}

		#endregion
	}
}

/*
 * Handles a tap on a hidden object identified by name. If the object is active, its collider is
 * disabled and its slot is handed to the next object waiting to be activated. The command then
 * records the find, reveals any clue it covered, raises the score multiplier and plays the found
 * animation and sounds. The command stays retained until a replace signal arrives for this object;
 * then the new object is enabled, the HUD gets the snapshot of active slots and the end-of-game
 * check runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player.Setting;
using Localization = Alsanor.HiddenGame.Model.Localization.Localization;

#pragma warning disable 168 // warning CS0168: The variable 'ex' is declared but never used.
#pragma warning disable 219 // warning CS0219: The variable 'a' is assigned but its value is never used.

namespace Alsanor.HiddenGame.Controller.HO
{
	public class HOItemFoundCommand : Command
	{
		private HOContainer _foundObject;
		private HOContainer _newObject;
		/// <summary>
		/// Slot of the found object in ActiveObjects, or -1 when the tapped name is not active.
		/// </summary>
		private int foundObjectIndexInActiveObjects;
		/// <summary>
		/// Copy of ActiveObjects taken right after the swap, used later for the HUD update and the
		/// end check.
		/// </summary>
		private HOContainer[] currentActive;
		
		[Inject]
		public string Name { get; set; }
		
		[Inject]
		public bool IsSuperHint { get; set; }
		
		[Inject]
		public HOGameModel HOGameModel { get; set; }

		[Inject]
		public HOUpdateItemsSignal HOUpdateItemsSignal { get; set; }
		
		[Inject]
		public HOEndGameSignal HOEndGameSignal { get; set; }
		
		[Inject]
		public HOFinishGameSignal HOFinishGameSignal { get; set; }
		
		[Inject]
		public PlayJingleSignal PlayJingleSignal { get; set; }
		
		[Inject]
		public PlaySFXSignal PlaySFXSignal { get; set; }
		
		[Inject]
		public PlayItemFoundAnimationSignal PlayItemFoundAnimationSignal { get; set; }
		
		[Inject]
		public PlayRandomRewardFoundAnimationSignal PlayRandomRewardFoundAnimationSignal { get; set; }
		
		[Inject]
		public HOReplaceHiddenObjectSignal HOReplaceHiddenObjectSignal { get; set; }
		
		[Inject]
		public TrackFunnelSignal TrackFunnelSignal { get; set; }
		
		public override void Execute()
		{
			foundObjectIndexInActiveObjects = Array.FindIndex(HOGameModel.ActiveObjects,
			                                                  ho => ho != null && ho.Id == Name);
			// Names not in the active set are ignored without retaining, so the command ends at
			// once.
			if (foundObjectIndexInActiveObjects == -1) {
				return;
			}

			Retain();

			_foundObject = HOGameModel.ActiveObjects[foundObjectIndexInActiveObjects];
			_foundObject.Collider.enabled = false;

			// When nothing is left to activate, the slot becomes null, which is why lookups and
			// later code allow null entries.
			_newObject = HOGameModel.HiddenObjectsToActivate.FirstOrDefault();
			HOGameModel.ActiveObjects[foundObjectIndexInActiveObjects] = _newObject;
			HOGameModel.FoundObjects.Add(_foundObject);
			
			currentActive = new HOContainer[HOGameModel.ActiveObjects.Length];
			HOGameModel.ActiveObjects.CopyTo(currentActive, 0);
			
			Clue foundClue = CheckIfFoundObjectWasClue(_foundObject);
			UncoverClueIfCoveredByFoundObject(_foundObject);
			UpdateScore();
			
			var itemFoundAnimationInfo = new HOItemFoundAnimationInfo {
				ho = _foundObject,
				multiplier = HOGameModel.ScoreMultiplier,
				points = 10000,
				clue = foundClue,
				isSuperHint = IsSuperHint,
				labelText = Localization.GetText(HOGameModel.Scene.CompleteId + "." + _foundObject.GetItemId(), true),
				scaleFactor = AssetFormats.GetAssetScaleFactor(GameConstants.IsBundledEpisode(HOGameModel.Scene.Episode.Id))
			};

			// The listener is removed in ReplaceObject once the matching id arrives, so the
			// command outlives the animation.
			HOReplaceHiddenObjectSignal.AddListener(ReplaceObject);
			PlayItemFoundAnimationSignal.Dispatch(itemFoundAnimationInfo);

			if (_foundObject.Id == HOGameModel.randomRewardObjectId || _foundObject.Id == HOGameModel.puzzlePieceRewardObjectId) {
				PlayRandomRewardFoundAnimationSignal.Dispatch(itemFoundAnimationInfo);
			}
			
			if (HOGameModel.ScoreMultiplier == 1) {
				PlaySFXSignal.Dispatch("tap_basic");
			}
			else {
				var comboSfx = "tap_cresc_1";
				// Drops the trailing digit and appends the multiplier minus one, capped at 4: a
				// multiplier of 3 plays tap_cresc_2, and 6 plays tap_cresc_4.
				PlaySFXSignal.Dispatch(comboSfx.Substring(0, comboSfx.Length - 1) + Math.Min(HOGameModel.ScoreMultiplier - 1, 4));
			}

			TrackFunnel();
		}

		/// <summary>
		/// Ignores replace signals for other ids; only the found object's id finishes this command.
		/// </summary>
		private void ReplaceObject(string id) {
			if (_foundObject.Id == id) {
				HOReplaceHiddenObjectSignal.RemoveListener(ReplaceObject);
				
				ActivateNewObject();
				UpdateHud();
				
				CheckIfEndGame();

				Release();
			}
		}

		private Clue CheckIfFoundObjectWasClue(HOContainer hiddenObject)
		{
			Clue clue = null;

			// Only clue containers chosen for this round count as clues.
			if (hiddenObject is ClueContainer && HOGameModel.Clues.Contains((ClueContainer)hiddenObject)){
				string clueId = hiddenObject.GetItemId();
				clue = HOGameModel.Scene.Clues.FirstOrDefault(item => item.Id.EqualsIgnoreCase(clueId));
				if (clue != null) {
					clue.AnimationType = HOConstants.GetClueAnimationType(hiddenObject.Id);
					PlayAnimationAudio(clue.AnimationType);
				}
			}

			return clue;
		}

		private void PlayAnimationAudio(Clue.ClueAnimationType animationType)
		{
			PlayJingleSignal.Dispatch("jingle_item_found");
			if (animationType == Clue.ClueAnimationType.Cardboard3DFlip) {
				PlaySFXSignal.Dispatch("camera");
			}
		}

		private void UncoverClueIfCoveredByFoundObject(HOContainer hiddenObject)
		{
			// Only the first clue covered by this item id is uncovered.
			var clue = HOGameModel.Clues.Find(clueContainer => clueContainer.CoveredBy.EqualsIgnoreCase(hiddenObject.GetItemId()));
			if (clue != null) {
				clue.CoveredBy = null;
			}
		}

		private void ActivateNewObject()
		{
			if (_newObject != null) {
				_newObject.Collider.enabled = true;
			}
		}

		private void UpdateHud()
		{
			HOUpdateItemsSignal.Dispatch(currentActive);
		}
		
		/// <summary>
		/// Each find raises the multiplier by one, up to 6, and resets its timer from the duration
		/// table. Going from 2 to 3 reads DEFAULT_MULTIPLIER_DURATIONS[2] and adds 3 × 10000 to
		/// BaseScore.
		/// </summary>
		private void UpdateScore()
		{
			HOGameModel.ScoreMultiplier = Mathf.Min(HOGameModel.ScoreMultiplier + 1, 6);
			HOGameModel.ScoreMultiplierRemainingTime = HOConstants.DEFAULT_MULTIPLIER_DURATIONS[HOGameModel.ScoreMultiplier - 1];
			HOGameModel.BaseScore += HOGameModel.ScoreMultiplier * 10000;
		}

		private void TrackFunnel()
		{
			if (HOGameModel.Task != null) {
				TrackFunnelSignal.Dispatch(string.Format("{0}.{1}.{2}", HOGameModel.Scene.Id, FunnelType.item_found, HOGameModel.FoundObjects.Count), true);
			}
		}

		private void CheckIfEndGame()
		{
			// The game ends only when it is not paused, all objects are found and the active
			// snapshot is empty.
			if (!HOGameModel.Paused && HOGameModel.AllObjectsFound && currentActive.IsEmpty()) {
				HOFinishGameSignal.Dispatch();
				HOEndGameSignal.Dispatch();
			}
		}
	}
}

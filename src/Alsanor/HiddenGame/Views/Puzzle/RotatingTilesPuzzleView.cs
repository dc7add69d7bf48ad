/*
 * Builds and animates the rotating-tiles puzzle board from a TilesPuzzleConfig. SetupPuzzleView
 * must run before StartPuzzle. It picks one of three modes, clones a tile view per model tile,
 * removes the tutorial panel the mode doesn't use, and fills the mode-specific reveal order or
 * background covers. StartPuzzle then reveals the tiles, either all at once or ring by ring from
 * the center. While taps are enabled, a click rotates the tile's view and dispatches
 * TileClickedSignal. AutoComplete turns off taps and rotates random non-matching tiles until every
 * solution tile matches, then dispatches AutoCompletedSignal.
 */
using strange.extensions.signal.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.Puzzle
{
	public class RotatingTilesPuzzleView : BasePuzzleView<TilesPuzzleConfig>
	{
		[SerializeField]
		private Transform _tilesContainer;
		[SerializeField]
		private TileView _tileView;
		[SerializeField]
		private PuzzleTutorialPanel _tilesTutorialPanel;
		[SerializeField]
		private PuzzleTutorialPanel _tilesPathTutorialPanel;
		[SerializeField]
		private Sprite _bgCoverTile;

		private RotatingTilesPuzzleViewType _viewType;
		/// <summary>
		/// Maps each model tile to its cloned view; click handling, reveal and autocomplete all
		/// look views up here, so every tile passed in later must be one from the config.
		/// </summary>
		private Dictionary<RotatingTile, TileView> _tileViewDict = new Dictionary<RotatingTile, TileView>();
		/// <summary>
		/// Reveal groups from the center outward, filled only for SecondSight and FindPath; it
		/// stays null in Mechanism mode.
		/// </summary>
		private List<List<RotatingTile>> _startOrder;
		private List<Image> _bgCovers;

		private float _smallStep = 0.005f;
		private float _bigStep = 0.02f;
		/// <summary>
		/// Used as the pause between autocomplete rotations, not for background timing.
		/// </summary>
		private float _bgStep = 0.05f;
		private float _bgFadingTime = 2.5f;
		private float _firstTileWaitingTime = 0.1f;

		internal Signal<RotatingTile> TileClickedSignal = new Signal<RotatingTile>();
		internal Signal AutoCompletedSignal = new Signal();


		public enum RotatingTilesPuzzleViewType
		{
			SecondSight,
			Mechanism,
			FindPath
		}

		public override void SetupPuzzleView(TilesPuzzleConfig config, Dictionary<string, Sprite> sprites, float scaleFactor)
		{
			this.scaleFactor = scaleFactor;

			// Must precede SetTiles and SelectTutorial, because AttachTileView copies _viewType
			// into every clone and SelectTutorial chooses the panel from it.
			SetViewType(config);
			SetTiles(config, sprites);
			SetBackground(config, sprites);
			SelectTutorial();

			switch (_viewType)
			{
				case RotatingTilesPuzzleViewType.SecondSight:
					SetupSecondSight();
					break;
				case RotatingTilesPuzzleViewType.Mechanism:
					SetupMechanism();
					break;
				case RotatingTilesPuzzleViewType.FindPath:
					SetupFindPath();
					break;
			}
		}

		/// <summary>
		/// ConnectEdges wins over FindPath. ConnectEdges maps to the FindPath mode, the FindPath
		/// flag alone maps to Mechanism, and neither flag gives SecondSight.
		/// </summary>
		private void SetViewType(TilesPuzzleConfig config)
		{
			if (config.ConnectEdges)
			{
				_viewType = RotatingTilesPuzzleViewType.FindPath;
			}
			else if (config.FindPath)
			{
				_viewType = RotatingTilesPuzzleViewType.Mechanism;
			}
			else
			{
				_viewType = RotatingTilesPuzzleViewType.SecondSight;
			}
		}

		private void SetTiles(TilesPuzzleConfig config, Dictionary<string, Sprite> sprites)
		{
			foreach (RotatingTile tile in config.Tiles)
			{
				var tileView = AttachTileView(tile.Layout, sprites);
				tileView.SetRotation((int)tile.CurrentRotation);
				_tileViewDict[tile] = tileView;

				// tile and tileView are fresh per iteration, so each handler rotates its own tile.
				tileView.onPointerDown += () => HandleTileClicked(tileView, tile);
			}

			// The template is only a clone source; every clone must be made before it is
			// destroyed, so tiles can only be built once per view.
			Destroy(_tileView.gameObject);
		}

		public override void StartPuzzle()
		{
			base.StartPuzzle();
			switch (_viewType)
			{
				case RotatingTilesPuzzleViewType.SecondSight:
					StartCoroutine(StartSecondSightCoroutine());
					break;
				case RotatingTilesPuzzleViewType.Mechanism:
					StartMechanism();
					break;
				case RotatingTilesPuzzleViewType.FindPath:
					StartCoroutine(StartFindPathCoroutine());
					break;
			}
		}

		private TileView AttachTileView(Model.HOGame.Layout.LayerLayout layout, Dictionary<string, Sprite> sprites)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(_tileView.gameObject);
			TileView tileView = go.GetComponent<TileView>();
			tileView.ViewType = _viewType;
			tileView.transform.SetParent(_tilesContainer);
			// Reparenting keeps world scale by default, so local scale is reset to keep clones at
			// template size.
			tileView.transform.localScale = Vector3.one;

			tileView.SetImage(layout, sprites, scaleFactor);

			return tileView;
		}




		#region Generic
		public void HighlighCompletedTiles(List<RotatingTile> tiles)
		{

		}

		/// <summary>
		/// DestroyImmediate removes the panel in the same frame instead of at frame end, which
		/// Destroy would do.
		/// </summary>
		private void SelectTutorial()
		{
			//Destroy the unnecessary tutorial panel
			if (_viewType != RotatingTilesPuzzleViewType.FindPath)
				DestroyImmediate(_tilesPathTutorialPanel.gameObject);
			else
				DestroyImmediate(_tilesTutorialPanel.gameObject);
		}

		private void HandleTileClicked(TileView tileView, RotatingTile tile)
		{
			// AutoCompleteCoroutine clears TapEnabled and never sets it back, so clicks stay
			// ignored after autocomplete.
			if (TapEnabled)
			{
				tileView.Rotate();
				TileClickedSignal.Dispatch(tile);
			}
		}

		#endregion


		#region AutoComplete

		public void AutoComplete(List<RotatingTile> solution)
		{
			StartCoroutine(AutoCompleteCoroutine(solution));
		}

		private IEnumerator AutoCompleteCoroutine(List<RotatingTile> solution)
		{
			TapEnabled = false;

			// These LINQ queries are lazy, so Matching and Active are read afresh on every
			// Any/Count, reflecting rotations already made.
			var rotatingTiles = solution.Where(r => !_tileViewDict[r].Matching);
			var activeTiles = rotatingTiles.Where(r => _tileViewDict[r].Active);

			// Example: three non-matching tiles, all active. Each pass rotates one at random and
			// waits 0.05s, and the loop ends once every tile reports Matching. If none is active,
			// it just waits and checks again.
			while (rotatingTiles.Any())
			{
				activeTiles = rotatingTiles.Where(r => _tileViewDict[r].Active);

				if (activeTiles.Any())
				{
					var randomTile = activeTiles.ElementAt(RandomHelper.Next(activeTiles.Count()));
					_tileViewDict[randomTile].Rotate();
					rotatingTiles = rotatingTiles.Where(r => !_tileViewDict[r].Matching);
				}

				yield return new WaitForSeconds(_bgStep);
			}

			AutoCompletedSignal.Dispatch();
		}

		#endregion

		#region Second Sight
		private void SetupSecondSight()
		{
			var gridHelper = new RotationGridHelper(_tileViewDict.Keys.ToList());
			_startOrder = gridHelper.GetTileGroupsStartingFromCenter();

			// Takes the nearest CanvasScaler among the parents, including inactive ones.
			CanvasScaler canvasScaler = this.GetComponentsInParent<CanvasScaler>(true)[0];
			Vector2 referenceResolution = canvasScaler.referenceResolution;

			//Since the reference resolution is fixed, adjust the reference resolution according to the resolution of the tablets in smaller screens (Clever cross view etc.)
			referenceResolution.y = referenceResolution.x * Screen.height / Screen.width;
			// Divides by scaleFactor to get layout units. Each rect is scaled back up when it is
			// placed.
			var bgTileRects = gridHelper.GetSurroundingTiles(referenceResolution / scaleFactor);

			_bgCovers = new List<Image>();

			string tileName = "bg_";

			for (int i = 0; i < bgTileRects.Count; ++i)
			{
				Rect rect = bgTileRects[i];

				GameObject bgTile = transform.CreateEmptyChildGameObject();
				bgTile.transform.SetParent(BackgroundContainer);
				bgTile.name = tileName + i;

				Image bgCover = bgTile.AddComponent<Image>();
				bgCover.color = Color.black;

				bgCover.sprite = _bgCoverTile;
				bgCover.rectTransform.sizeDelta = new Vector2(rect.width, rect.height) * scaleFactor;
				bgTile.transform.localPosition = rect.center * scaleFactor;
				_bgCovers.Add(bgCover);

			}
		}

		private IEnumerator StartSecondSightCoroutine()
		{
			//Show the tiles one by one
			foreach (List<RotatingTile> tiles in _startOrder)
			{
				foreach (RotatingTile tile in tiles)
					_tileViewDict[tile].Show();

				// With 0.1s per group, four groups finish showing after 0.3s, since the last wait
				// follows the final group.
				yield return new WaitForSeconds(_firstTileWaitingTime);
			}
		}
		#endregion

		#region Mechanism

		private void SetupMechanism()
		{
			// Only activates the objects here. Show is deferred until StartMechanism.
			foreach (TileView tileView in _tileViewDict.Values)
				tileView.gameObject.SetActive(true);
		}

		private void StartMechanism()
		{
			foreach (TileView tileView in _tileViewDict.Values)
				tileView.Show();
		}
		#endregion

		#region Find Path

		/// <summary>
		/// The tile will be opened starting from center.
		/// </summary>
		private void SetupFindPath()
		{
			var gridHelper = new RotationGridHelper(_tileViewDict.Keys.ToList());
			_startOrder = gridHelper.GetTileGroupsStartingFromCenter();

		}

		private IEnumerator StartFindPathCoroutine()
		{

			#region Intro
			foreach (List<RotatingTile> tiles in _startOrder)
			{
				foreach (RotatingTile tile in tiles)
				{
					_tileViewDict[tile].Show();
				}

				//Wait between each step
				yield return new WaitForSeconds(_firstTileWaitingTime);
			}
			#endregion
		}

		#endregion
	}
}

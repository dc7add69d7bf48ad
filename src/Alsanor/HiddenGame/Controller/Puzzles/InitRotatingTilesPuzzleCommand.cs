/*
 * Builds the rotating tiles puzzle from its JSON config: each tile gets its index, flags for path
 * finding and edge connection are derived, end tiles and the column count are collected, a
 * solution is recorded while the tiles are still in their configured orientation, and only then
 * are all tiles scrambled before the view is set up.
 */
using System;
using System.Collections.Generic;
using LitJson;
using Alsanor.HiddenGame.Model.Puzzle;
using UnityEngine;
using Alsanor.HiddenGame.Controller.Puzzles;

namespace Alsanor.HiddenGame.Controller.Puzzles
{
	public class InitRotatingTilesPuzzleCommand : InitBasePuzzleSceneCommand
	{	
		protected override Model.Player.Setting.Puzzle Puzzle 
		{
			get
			{
                return (Player.CurrentTask as Model.Player.Setting.RotatingTilesPuzzleTask).Item;
			}
		}

		protected override void SetupPuzzle(PuzzleData puzzleData)
		{
			var rotatingTilesConfig = JsonMapper.ToObject<TilesPuzzleConfig>(puzzleData.Config);			
			RotatingTile lastTile = null;
			for (int i = 0; i < rotatingTilesConfig.Tiles.Count; i++)
			{
				var tile = rotatingTilesConfig.Tiles[i];
				// TileIndex is the list position, which the path search in PuzzleRotateTileCommand
				// turns into row and column with Columns.
				tile.TileIndex = i;

				if (!tile.ShouldBeRotatedCorrectly)
				{
					rotatingTilesConfig.FindPath = true;
				}
				
				if (!tile.EdgeConnectionPoints.IsNullOrEmptyCollection())
				{
					rotatingTilesConfig.ConnectEdges = true;
					if (tile.IsEndPoint)
					{
						// Only tiles that have edge connection points can become end tiles; the
						// path search later reads EndTiles[0] and EndTiles[1].
						rotatingTilesConfig.EndTiles.Add(tile);
					}
				}

				// lastTile is set only on the first pass, so every later tile is compared with the
				// first tile's row.
				if (lastTile == null)
				{
					lastTile = tile;
				}
				else if ((int) lastTile.Layout.CenterY == (int) tile.Layout.CenterY)
				{
					// Columns grows once for each later tile whose truncated CenterY equals the
					// first tile's, so a first row of 4 tiles adds 3 to the configured value.
					rotatingTilesConfig.Columns++;
				}
			}

			if (rotatingTilesConfig.ConnectEdges)
			{
				List<RotatingTile> solution = new List<RotatingTile>();
                // The solution is searched before RotateTiles runs, so it reflects the configured
                // orientations, not the scrambled ones.
                PuzzleRotateTileCommand.FindPath(rotatingTilesConfig.EndTiles[0], rotatingTilesConfig.EndTiles[1], solution, rotatingTilesConfig.Tiles, rotatingTilesConfig.Columns);
				rotatingTilesConfig.Solution = solution;
			}
			else
			{
				rotatingTilesConfig.Solution = rotatingTilesConfig.Tiles;
			}
			
			RotateTiles(rotatingTilesConfig.Tiles);
			
			SetupPuzzleViewSignal.Dispatch(rotatingTilesConfig, puzzleData.SpritesDictionary);
		}

		protected void RotateTiles(List<RotatingTile> tiles)
		{
			// Random.Range with int arguments excludes the upper bound, so each tile turns at
			// least one step and fewer steps than there are Rotation values.
			tiles.ForEach(t => t.Rotate(UnityEngine.Random.Range(1, Enum.GetValues(typeof(RotatingTile.Rotation)).Length)));
		}		
	}
}

/*
 * Handles one tap on a rotating tile: the tile turns one step and the puzzle is checked for
 * completion, dispatching the solution tiles when done. In edge mode, completion means a
 * depth-first path joins the two end tiles through matching edges on a row-major grid of Columns
 * width; otherwise every tile flagged to be rotated correctly must point up. FindPath is also used
 * by the setup command to record the solution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsanor.HiddenGame.Model.Puzzle;
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Puzzles
{
	public class PuzzleRotateTileCommand : Command
	{
		/// <summary>
		/// Each entry is neighbour edge times ten plus this tile's edge, matching only opposite
		/// sides: 20 is neighbour edge 2 met by edge 0, 31 is neighbour edge 3 met by edge 1.
		/// </summary>
		public static readonly int[] TILE_CONNECTIONS = { 2, 20, 13, 31};
		
		[Inject]
		public RotatingTile Tile { get; set; }

        [Inject]
        public TilesPuzzleConfig Config { get; set; }

		[Inject]
		public PuzzleRotateTileCompletedSignal PuzzleRotateTileCompletedSignal { get; set; }

		public override void Execute()
		{
			Tile.Rotate(1);
			CheckIfCompleted();
		}

		private void CheckIfCompleted()
		{
		    bool isComplete = false;
            List<RotatingTile> solution = null;

			if (Config.ConnectEdges)
			{
			    isComplete = FindPath(Config.EndTiles[0], Config.EndTiles[1], solution = new List<RotatingTile>(), Config.Tiles, Config.Columns);
			}
		    else
			{
				solution = Config.Tiles.Where(t => t.ShouldBeRotatedCorrectly).ToList();
				// When no tile is flagged, All on the empty list is true and the puzzle counts as
				// complete.
				isComplete = solution.All(t => t.CurrentRotation == RotatingTile.Rotation.Up);
			}

            if (isComplete)
		    {
		        PuzzleRotateTileCompletedSignal.Dispatch(solution);
		    }
		}

        /// <summary>
        /// Depth-first search; alreadyWalked is both the visited set and the returned list, and
        /// tiles on dead-end branches stay in it.
        /// </summary>
        public static bool FindPath(RotatingTile connectedTile, RotatingTile endPoint, List<RotatingTile> alreadyWalked, List<RotatingTile> tiles, int columns)
        {
            if (connectedTile == endPoint)
            {
                alreadyWalked.Add(endPoint);
                return true;
            }

            alreadyWalked.Add(connectedTile);

            foreach (int tileEdge in connectedTile.RotatedEdgeConnectionPoints)
            {
                RotatingTile currentTile = GetConnectedTile(tileEdge, connectedTile.TileIndex, tiles, columns);
                if (currentTile == null || alreadyWalked.Contains(currentTile))
                {
                    continue;
                }

                if (FindPath(currentTile, endPoint, alreadyWalked, tiles, columns))
                {
                    return true;
                }
            }

            return false;
        }

        private static RotatingTile GetConnectedTile(int edge, int tileIndex, List<RotatingTile> tiles, int columns)
        {
            int delta = GetDelta(edge, columns);
            // Stops horizontal moves from wrapping rows: with 3 columns, index 5 is in the last
            // column (5 % 3 = 2), so edge 1 returns null instead of index 6.
            if (delta == 1 && tileIndex % columns == columns - 1 || delta == -1 && tileIndex % columns == 0)
            {
                return null;
            }

            int newIndex = tileIndex + GetDelta(edge, columns);

            // Moves above the first row or below the last give an index outside the list and
            // return null.
            if (newIndex >= 0 && newIndex < tiles.Count)
            {
               RotatingTile currentTile= tiles[newIndex];
                foreach (int connection in currentTile.RotatedEdgeConnectionPoints)
                {
                    if (TILE_CONNECTIONS.Contains(connection * 10 + edge))
                        return currentTile;
                }
            }

            return null;
        }

        /// <summary>
        /// Edge 0 steps back one row, 2 forward one row, 1 and 3 one column right and left.
        /// </summary>
        private static int GetDelta(int edge, int columns)
        {
            switch (edge)
            {
                case 0:
                    return -columns;
                case 1:
                    return 1;
                case 2:
                    return columns;
                case 3:
                    return -1;
                default:
                    throw new ArgumentException("Only edges from 0-3 possible, not: " + edge);
            }
        }
    }
}

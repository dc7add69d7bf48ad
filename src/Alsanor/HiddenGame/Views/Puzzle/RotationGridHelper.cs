/*
 * Derives a tile grid's size and pixel bounds from the tiles' layout centers and answers layout
 * questions for the rotating puzzle view. The tile list must be ordered by rows or by columns. The
 * constructor detects which by checking whether the second tile shares the first tile's row, and
 * GetTile indexes accordingly. GetTileGroupsStartingFromCenter returns rings growing from the
 * center. _tilesCache is shared across those calls, so each tile lands only in the first group
 * that reaches it, and a second call on the same instance yields empty groups. GetSurroundingTiles
 * returns rectangles that cover the area around the grid, with a y-up, origin-centered coordinate
 * frame assumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Alsanor.HiddenGame.Model.Puzzle;
using Alsanor.HiddenGame.Model.HOGame.Layout;

namespace Alsanor.HiddenGame.Views.Puzzle
{
	/// <summary>
	/// This class provides information of Items arranged in a grid.
	/// It is mainly used for Second Sight and Find Path.
	/// </summary>
	public class RotationGridHelper : MonoBehaviour
	{
		/// <summary>
		/// Overlap in layout units that cover tiles next to the grid extend over its edge.
		/// </summary>
		private const int MARGIN = 25;
		public Rect Bounds;
		private List<RotatingTile> _rotatingTiles;
		/// <summary>
		/// Tiles already placed into any reveal group, kept for the instance's lifetime.
		/// </summary>
		private List<RotatingTile> _tilesCache = new List<RotatingTile>();

		private bool _countHorizontally;

		public int GridWidth
		{
			get;
			private set;
		}

		public int GridHeight
		{
			get;
			private set;
		}

		public float TileWidthInPixels
		{
			get;
			private set;
		}

		public float TileHeightInPixels
		{
			get;
			private set;
		}

		/// <summary>
		/// An empty list leaves both sizes at 0 and the tile sizes unset.
		/// </summary>
		public RotationGridHelper(List<RotatingTile> rotatingTiles)
		{
			GridWidth = 0;
			GridHeight = 0;

			_rotatingTiles = rotatingTiles;

			if (_rotatingTiles.IsNullOrEmptyCollection() == false)
			{
				RotatingTile firstTile = _rotatingTiles[0];

				Bounds = rotatingTiles.Select(r => r.Layout).ToList().GetRect();
				for (int i = 0; i < rotatingTiles.Count; i++)
				{
					RotatingTile rt = rotatingTiles[i];
					// Counts tiles on the first tile's row and column. For a 4x3 grid this gives
					// GridWidth 4 and GridHeight 3.
					if (rt.Layout.CenterY == firstTile.Layout.CenterY)
					{
						GridWidth++;

						// Row-major order only if index 1 sits on the first row. Otherwise the
						// list is read column by column.
						if (i == 1 && GridWidth == 2)
							_countHorizontally = true;
					}

					if (rt.Layout.CenterX == firstTile.Layout.CenterX)
						GridHeight++;

				}
				// Example: bounds 400 wide over 4 columns gives 100 per tile.
				TileWidthInPixels = Bounds.width / GridWidth;
				TileHeightInPixels = Bounds.height / GridHeight;
			}
		}

		//Get the tile groups lined up in a spiral order starting from center.
		public List<List<RotatingTile>> GetTileGroupsStartingFromCenter()
		{
			List<List<RotatingTile>> tileGroups = new List<List<RotatingTile>>();

			// Center cell indices. A width of 5 gives 2 and 2, and a width of 4 gives the two
			// middle columns, 1 and 2.
			int xMin = Mathf.FloorToInt((GridWidth - 1) / 2f);
			int xMax = Mathf.CeilToInt((GridWidth - 1) / 2f);
			int yMin = Mathf.FloorToInt((GridHeight - 1) / 2f);
			int yMax = Mathf.CeilToInt((GridHeight - 1) / 2f);

			// Nested expansion yields (xMin+1)*(yMin+1) groups. For 5x5 that is 9 groups, from the
			// center cell outward, widening y inside each x step, and later groups hold only new
			// tiles.
			for (int i = 0; xMin - i >= 0; i++)
			{
				for (int j = 0; yMin - j >= 0; j++)
				{
					int tempXMin = Mathf.Min(Mathf.Max(0, xMin - i), GridWidth - 1);
					int tempXMax = Mathf.Min(Mathf.Max(0, xMax + i), GridWidth - 1);
					int tempYMin = Mathf.Min(Mathf.Max(0, yMin - j), GridHeight - 1);
					int tempYMax = Mathf.Min(Mathf.Max(0, yMax + j), GridHeight - 1);

					var tileGroup = GetTilesOfStep(tempXMin, tempXMax, tempYMin, tempYMax);
					tileGroups.Add(tileGroup);
				}
			}

			return tileGroups;
		}

		/// <summary>
		/// Each tile has multiple surrounding tiles around. The coordinate and the size of those is calculated.
		/// </summary>
		/// <param name="dimension">The area where those tiles will be placed in pixels</param>
		public List<Rect> GetSurroundingTiles(Vector2 dimension)
		{
			var bgTileRects = new List<Rect>();

			//Get how many tiles fit in the reference resolution at  horizontally to the left and to the right of the current grid.
			int xMin = Mathf.CeilToInt((dimension.x / 2 + Bounds.x) / TileWidthInPixels);
			int xMax = Mathf.CeilToInt((dimension.x / 2 - (Bounds.x + Bounds.width)) / TileWidthInPixels);
			//Get how many tiles fit in the reference resolution at  vertically  below and  above  the current grid.
			int yMin = Mathf.CeilToInt((dimension.y / 2 + Bounds.y) / TileHeightInPixels);
			int yMax = Mathf.CeilToInt((dimension.y / 2 - (Bounds.y + Bounds.height)) / TileHeightInPixels);

			//Fill the outside of the  puzzle view with cover tiles

			//Horizontal cover tiles above and below the current grid
			//As we complete the width of the grid at top and bottom, add margin to the end tiles at x axis.
			for (int i = 0; i < xMin + GridWidth + xMax; i++)
			{
				for (int j = 0; j < yMax; j++)
				{
					// Rows above go top to bottom, and the last one touches the grid. Over grid
					// columns it is grown by MARGIN and lowered so it overlaps the grid edge.
					float height = j == yMax - 1 && i >= xMin && i < xMin + GridWidth ? TileHeightInPixels + MARGIN : TileHeightInPixels;
					float yPos = Bounds.y + Bounds.height + yMax * TileHeightInPixels - TileHeightInPixels - j * TileHeightInPixels;
					yPos = j == yMax - 1 && i >= xMin && i < xMin + GridWidth ? yPos - MARGIN : yPos;

					Rect tileFrame = new Rect(Bounds.x - xMin * TileWidthInPixels + i * TileWidthInPixels, yPos, TileWidthInPixels, height);
					bgTileRects.Add(tileFrame);
				}
			}

			for (int i = 0; i < xMin + GridWidth + xMax; i++)
			{
				for (int j = 0; j < yMin; j++)
				{
					// Rows below start next to the grid. There, the extra height grows upward,
					// overlapping the grid by MARGIN.
					float height = j == 0 && i >= xMin && i < xMin + GridWidth ? TileHeightInPixels + MARGIN : TileHeightInPixels;
					Rect tileFrame = new Rect(Bounds.x - xMin * TileWidthInPixels + i * TileWidthInPixels, Bounds.y - TileHeightInPixels - j * TileHeightInPixels, TileWidthInPixels, height);
					bgTileRects.Add(tileFrame);
				}
			}

			//Vertical cover tiles left and right of the current grid
			//As we complete the width of the grid left to and right, add margin to the end tiles at y axis.
			for (int i = 0; i < xMin; i++)
			{
				for (int j = 0; j < GridHeight; ++j)
				{
					// Only the left column touching the grid is widened, extending MARGIN into it.
					float width = i == xMin - 1 ? TileWidthInPixels + MARGIN : TileWidthInPixels;

					Rect tileFrame = new Rect(Bounds.x - xMin * TileWidthInPixels + i * TileWidthInPixels, Bounds.y + Bounds.height - TileHeightInPixels - j * TileHeightInPixels, width, TileHeightInPixels);
					bgTileRects.Add(tileFrame);
				}
			}

			for (int i = 0; i < xMax; i++)
			{
				for (int j = 0; j < GridHeight; ++j)
				{
					float width = i == 0 ? TileWidthInPixels + MARGIN : TileWidthInPixels;

					float xPos = Bounds.x + Bounds.width + i * TileWidthInPixels;
					// The right column touching the grid is shifted left and widened so it
					// overlaps by MARGIN.
					xPos = i == 0 ? xPos - MARGIN : xPos;
					Rect tileFrame = new Rect(xPos, Bounds.y + Bounds.height - TileHeightInPixels - j * TileHeightInPixels, width, TileHeightInPixels);
					bgTileRects.Add(tileFrame);
				}
			}

			return bgTileRects;
		}

		/// <summary>
		/// Returns null off-grid. Example for a 4x3 grid: (2,1) is index 1*4+2 = 6 row-major, or
		/// 2*3+1 = 7 column-major.
		/// </summary>
		public RotatingTile GetTile(int x, int y)
		{
			if (x >= GridWidth || y >= GridHeight || x < 0 || y < 0)
			{
				return null;
			}

			int index = 0;
			if (_countHorizontally)
				index = y * GridWidth + x;
			else
				index = x * GridHeight + y;

			if (index >= 0 && index < _rotatingTiles.Count)
			{
				return _rotatingTiles[index];
			}

			return null;
		}

		/// <summary>
		/// Collects a rectangle's border: full top and bottom rows, then the side columns without
		/// corners. When the bounds coincide, the cache keeps a single cell from being added twice.
		/// </summary>
		private List<RotatingTile> GetTilesOfStep(int xMin, int xMax, int yMin, int yMax)
		{
			List<RotatingTile> tiles = new List<RotatingTile>();

			//Add the top and bottom tiles tiles
			for (int x = xMin; x <= xMax; x++)
			{
				AddTileOnceToList(ref tiles, GetTile(x, yMin));
				AddTileOnceToList(ref tiles, GetTile(x, yMax));
			}

			//Add the left and right tiles tiles
			for (int y = yMin + 1; y < yMax; y++)
			{
				AddTileOnceToList(ref tiles, GetTile(xMin, y));
				AddTileOnceToList(ref tiles, GetTile(xMax, y));
			}

			return tiles;
		}


		private void AddTileOnceToList(ref List<RotatingTile> list, RotatingTile tile)
		{
			//Do not add it more than once
			if (tile != null && list != null && !_tilesCache.Contains(tile))
			{
				list.Add(tile);
				_tilesCache.Add(tile);
			}
		}
	}
}

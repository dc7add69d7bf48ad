/*
 * Configures a grid of rotating tiles. LitJson reads and writes the size, the two flags and the
 * tile list. Columns, EndTiles and Solution are excluded from JSON in both directions.
 */
using System;
using System.Collections.Generic;
using LitJson;

namespace Alsanor.HiddenGame.Model.Puzzle
{
	[Serializable]
	public class TilesPuzzleConfig : PuzzleConfig
	{
		public int Width;
		public int Height;
		public bool FindPath;
		public bool ConnectEdges;
	    public List<RotatingTile> Tiles = new List<RotatingTile>();

		/// <summary>
		/// Skipped when serializing and when deserializing, so after loading these keep their
		/// defaults (Columns 1, empty lists) until other code fills them.
		/// </summary>
		[JsonIgnore (JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public int Columns = 1;

		[JsonIgnore (JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public List<RotatingTile> EndTiles = new List<RotatingTile> ();

		[JsonIgnore (JsonIgnoreWhen.Serializing | JsonIgnoreWhen.Deserializing)]
		public List<RotatingTile> Solution = new List<RotatingTile> ();
	}
}

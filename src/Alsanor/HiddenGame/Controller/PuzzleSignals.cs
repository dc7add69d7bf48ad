/*
 * Declares the puzzle lifecycle signals. They run from view setup, which carries a PuzzleConfig
 * and a string-keyed sprite dictionary, through tutorial, music, start, pause, completion, end,
 * skip and quit, to tile rotation events.
 */
using System.Collections.Generic;

using Alsanor.HiddenGame.Model.Puzzle;

using strange.extensions.signal.impl;

using UnityEngine;

namespace Alsanor.HiddenGame.Controller
{
	public class SetupPuzzleViewSignal : Signal<PuzzleConfig, Dictionary<string, Sprite>>
	{
	}
	public class ShowPuzzleTutorialSignal : Signal<bool>
	{
	}
	public class PuzzleTutorialCompletedSignal : Signal
	{
	}
	public class StartPuzzleMusicSignal : Signal
	{
	}
	public class StartPuzzleSignal : Signal
	{
	}
	public class PuzzlePausedSignal : Signal<bool, bool>
	{
	}
	public class PuzzleCompletedSignal : Signal
	{
	}
	public class EndPuzzleSignal : Signal
	{
	}
	public class SkipPuzzleSignal : Signal
	{
	}
	public class QuitPuzzleSignal : Signal
	{
	}
	/// <summary>
	/// A rotation request pairs the tile with its TilesPuzzleConfig. The completion signal then
	/// carries a list of RotatingTile.
	/// </summary>
	public class PuzzleRotateTileSignal : Signal<RotatingTile, TilesPuzzleConfig>
	{
	}
	public class PuzzleRotateTileCompletedSignal : Signal<List<RotatingTile>>
	{
	}
}

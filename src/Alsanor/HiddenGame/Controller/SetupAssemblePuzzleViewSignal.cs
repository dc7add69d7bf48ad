/*
 * Declares a signal carrying an AssemblePuzzleConfig with two string-keyed dictionaries, one of
 * sprites and one of AssemblePuzzleData.ColliderPoints.
 */
using Alsanor.HiddenGame.Model.Puzzle;

using strange.extensions.signal.impl;

using UnityEngine;
using System.Collections.Generic;

namespace Alsanor.HiddenGame.Controller
{
	public class SetupAssemblePuzzleViewSignal : Signal<
		AssemblePuzzleConfig, 
		Dictionary<string, Sprite>,
		Dictionary<string, AssemblePuzzleData.ColliderPoints>>
	{
	}
}

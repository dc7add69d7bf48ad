/*
 * Shows the scene info panel on its own: one frame after start, it logs the player and current
 * episode, then dispatches ShowSceneInfoSignal with the scene of the current episode's third
 * scene-progress entry.
 */
using System.Collections;
using strange.extensions.mediation.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
namespace Alsanor.HiddenGame.Views.SceneInfo
{
	public class TestSceneInfoView : View
	{
		public string SceneToTest;

		[Inject]
		public ShowSceneInfoSignal ShowSceneInfoSignal { get; set; }

		[Inject]
		public Model.Player.Progress.Player Player { get; set; }

		protected override void Start()
		{
			base.Start();
			Job.make(ShowSceneInfo());
		}

		IEnumerator ShowSceneInfo()
		{
			yield return null;
			AlsanorDebug.Trace(Player, Player.CurrentEpisode);
			var scene = Player.CurrentEpisode.Progress.SceneProgress[ 2 ].Scene;
			ShowSceneInfoSignal.Dispatch(scene);
		}
	}
}

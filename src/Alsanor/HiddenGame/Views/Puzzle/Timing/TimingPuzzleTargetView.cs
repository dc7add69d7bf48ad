using UnityEngine;

using Alsanor.HiddenGame.Constants;
using Alsanor.HiddenGame.Views.Common;


namespace Alsanor.HiddenGame.Views.Puzzle.Timing{
	/// <summary>
	/// Holds the start and final image groups for one target and the point the crosshair moves to.
	/// </summary>
	public class TimingPuzzleTargetView : BaseView{

		public CanvasGroup StartImagesContainer;
		public CanvasGroup FinalImagesContainer;

		public Vector2 CrosshairTarget;
	}
}

/*
 * Turns the continue and quit button clicks of a pause screen into signals, wiring the listeners
 * once in Start.
 */
using strange.extensions.signal.impl;
using UnityEngine;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Views.MainMenu;

namespace Alsanor.HiddenGame.Views.HOScene {
	public class PauseView : BaseView {

		[SerializeField]
		private ButtonView _continueButton;
		[SerializeField]
		private ButtonView _quitButton;
	
		public readonly Signal ContinueButtonClickedSignal = new Signal();
		public readonly Signal QuitButtonClickedSignal = new Signal();
		
		/// <summary>
		/// Overrides the base Start, so anything the base version does is not run here.
		/// </summary>
		protected override void Start() {
			_continueButton.Button.onClick.AddListener(() => {
				ContinueButtonClickedSignal.Dispatch();
			});
			_quitButton.Button.onClick.AddListener(() => {
				QuitButtonClickedSignal.Dispatch();
			});
		}
	}
}

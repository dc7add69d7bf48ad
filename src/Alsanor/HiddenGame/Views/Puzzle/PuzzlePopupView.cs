/*
 * Pause popup with a label, an icon, and continue and quit buttons whose clicks are exposed as
 * signals.
 */
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Views.Common;

namespace Alsanor.HiddenGame.Views.Puzzle
{
	public class PuzzlePopupView : BaseView
	{

		[SerializeField] Text _label;
		[SerializeField] Image _icon;

		[SerializeField] Button _button;
		[SerializeField] Button _buttonQuit;

		/// <summary>
		/// Saved x position of the continue button while the quit button is hidden; 0 means nothing
		/// has been saved yet.
		/// </summary>
		float _positionContinueButton;

		public string LabelText
		{
			set { _label.text = value; }
		}

		public Sprite IconSprite
		{
			set { _icon.sprite = value; }
		}

		public readonly Signal ContinueButtonClickedSignal = new Signal();
		public readonly Signal QuitButtonClickedSignal = new Signal();

		protected override void Start()
		{
			_button.onClick.AddListener(() => ContinueButtonClickedSignal.Dispatch());
			_buttonQuit.onClick.AddListener(() => QuitButtonClickedSignal.Dispatch());
		}

        public void ToggleQuitButton(bool status)
        {
            _buttonQuit.gameObject.SetActive(status);

            // Hiding quit saves the continue button's x and moves it to x 0; showing quit restores
            // it. A button at x 120 goes to 0 and back to 120.
            Vector2 newPosition = _button.GetRectTransform().anchoredPosition;
            if (status)
            {
                if (_positionContinueButton != 0)
                {
                    newPosition.x = _positionContinueButton;
                }
            }
            else
            {
				_positionContinueButton = newPosition.x;
                newPosition.x = 0;
            }

            _button.GetRectTransform().anchoredPosition = newPosition;
		}
	}
}

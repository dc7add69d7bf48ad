/*
 * Code entry field for the settings menu. It shows localized placeholder text, opens a number-pad
 * on-screen keyboard when tapped, and copies the keyboard's text into the field each frame. When
 * the redeem button is pressed, it sends the field's text through InputFieldUpdatedSignal.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.HiddenGame.Model.Localization;
using strange.extensions.signal.impl;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Constants;

namespace Alsanor.HiddenGame.Views.MainMenu
{
	public class PasswordProtectedView : BaseView
	{
		[SerializeField]
		private Text _codeInputField;
		[SerializeField]
		private Button _redeemButton;
		
		public Signal<String> InputFieldUpdatedSignal = new Signal<String> ();
		
		protected override void Start () {
			base.Start ();
			_codeInputField.text = Localization.GetText ("mainmenuscene.settingsmenu.menu.inputfieldredemcode");
			_redeemButton.onClick.AddListener(InputUpdated);
			this.GetComponent<PointerListener>().onClick.AddListener(TriggerTouchScreenKeyboard);

		}
		
		private TouchScreenKeyboard _touchScreenKeyboard;

		private void TriggerTouchScreenKeyboard(PointerListener listener)
		{
			// A new keyboard opens only if none is held or the held one has closed, and only where
			// the platform supports on-screen keyboards.
			if (_touchScreenKeyboard == null || !_touchScreenKeyboard.active) {
				if (TouchScreenKeyboard.isSupported) {
					_touchScreenKeyboard = TouchScreenKeyboard.Open(_codeInputField.text, TouchScreenKeyboardType.NumberPad, false, false, false, false);
				}
			}
		}

        protected override void Update()
        {
			if (_touchScreenKeyboard!= null) {
                // Runs every frame while a keyboard reference is held, even after the keyboard
                // closes, so the field keeps showing the keyboard's text until InputUpdated drops
                // the reference.
                _codeInputField.text = _touchScreenKeyboard.text;
            }
        }
		
		/// <summary>
		/// Write-only; callers can set or clear the field but cannot read it.
		/// </summary>
		public string InputFieldText {
			set {
				_codeInputField.text = value;
			}
		}
		
		public void InputUpdated ()
		{
			// A press while the keyboard is still open is ignored. Otherwise the reference is
			// dropped so Update stops overwriting the field, which lets the mediator's clear take
			// effect.
			if (_touchScreenKeyboard != null && _touchScreenKeyboard.active) {
                return;
            }
            _touchScreenKeyboard = null;
			
			InputFieldUpdatedSignal.Dispatch (_codeInputField.text);
		}
	}
}

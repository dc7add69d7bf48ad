/*
 * Exposes a hint button's serialized settings and UI to its mediator. Clicks are forwarded through
 * OnHintButtonClicked with the isSuperHint flag, the charge count is mirrored into a label, and
 * the cooldown progress fills an image.
 */
using Alsanor.HiddenGame.Views.GlobalMap;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine.Events;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Views.HOScene
{
	public class HOHintButtonView : View
	{
		#region UI properties
		[SerializeField]
		public Button _hintButton;
		#endregion
		
		#region constants
		[SerializeField]
		private int _coolDownTime;
		[SerializeField]
		private Image _progressBar;
		[SerializeField]
		private Text _chargesLabel;
		#endregion
		
		#region serialized properties to modify in the editor
		public int HintCoolDownTime = 12;
		public int HintAnimationTime = 4;
		public bool isSuperHint;
		#endregion

		private int _charges;
		/// <summary>
		/// Setting the count also rewrites the label, so the two stay in step.
		/// </summary>
		internal int Charges
		{
			get { return _charges; }
			set
			{
				_charges = value;
				_chargesLabel.text = _charges.ToString();
			}
		}
		internal int CoolDownTime { get { return _coolDownTime; } }
		
		#region signals
		internal Signal<bool> OnHintButtonClicked = new Signal<bool>();
		#endregion

		protected override void Awake()
		{
			_hintButton.onClick.AddListener(HintButtonClicked);
		}

		/// <summary>
		/// Availability is the enabled flag of the Button component rather than its interactable
		/// state.
		/// </summary>
		internal bool HintAvailable
		{
			get { return _hintButton.enabled; }
			set { _hintButton.enabled = value; }
		}

		private void HintButtonClicked()
		{
			OnHintButtonClicked.Dispatch(isSuperHint);
		}

		/// <summary>
		/// The value is used directly as the fill amount, which the Unity Image treats as a
		/// fraction from 0 to 1.
		/// </summary>
		internal void UpdateProgressBar(float percentage)
		{
			_progressBar.fillAmount = percentage;
		}
	}
}

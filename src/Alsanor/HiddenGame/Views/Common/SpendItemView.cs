/*
 * Overlay that shows a cost as an icon and a negative amount, plays this object's Animation, then
 * reports completion and hides itself.
 */
using System.Collections;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Progress;
using strange.extensions.signal.impl;

namespace Alsanor.HiddenGame.Views.Common
{
	using UnityEngine.UI;
	
	public class SpendItemView : strange.extensions.mediation.impl.View
	{
		[SerializeField]
		private Sprite _energyIcon;
		
		[SerializeField]
		private Sprite _cashIcon;
		
		[SerializeField]
		private Sprite _badgeIcon;

		[SerializeField]
		private Text _textAmount;

		[SerializeField]
		private Image _imageIcon;

		[SerializeField]
		private GameObject _panelSpendItem;

		public Signal AnimationCompletedSignal = new Signal();

		protected override void Start()
		{
			base.Start();

			_panelSpendItem.SetActive(false);
		}

		public void Show(PlayerItem itemType, int amount)
		{
			// Badge, Cash and Energy each pick their own sprite; any other item type keeps
			// whatever sprite was set last.
			if (itemType == PlayerItem.Badge)
			{
				_imageIcon.sprite = _badgeIcon;
			}
			if (itemType == PlayerItem.Cash)
			{
				_imageIcon.sprite = _cashIcon;
			}
			if (itemType == PlayerItem.Energy)
			{
				_imageIcon.sprite = _energyIcon;
			}

			// An amount of 5 gives "-5"; a negative amount such as -5 gives "--5".
			_textAmount.text = "-" + amount.ToString();

			// The object is activated before StartCoroutine because Unity does not start
			// coroutines on an inactive GameObject.
			gameObject.SetActive(true);
			StartCoroutine(PlayAnimation());
		}

		private IEnumerator PlayAnimation ()
		{
			animation.Play();
			
			// Polls once per frame until the animation stops, then signals listeners before
			// deactivating the object.
			while (animation.isPlaying) 
			{
				yield return null;
			}

			AnimationCompletedSignal.Dispatch();

			gameObject.SetActive(false);
		}
	}
}

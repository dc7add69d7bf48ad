/*
 * Shows the clue-found popup and plays one of several effect animations, chosen by clue type,
 * hiding each effect again once it finishes. SetupClue records the frame on which the clue was
 * found. Update uses that frame so that only a tap beginning after it dispatches
 * ScreenTappedSignal.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.HiddenGame.Service;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Views.Common;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Util;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using UnityEngine.Events;

namespace Alsanor.HiddenGame.Views.HOScene
{
	public class ClueFoundView : BaseView
	{
		[SerializeField]
		private Text _clueName;
		[SerializeField]
		private Image _icon;
		[SerializeField]
		private Animation[] _clueEffectAnimations;
		[SerializeField]
		private GameObject _frame;
		[SerializeField]
		private GameObject _darkLayer;
		[SerializeField]
		private ParticleSystem _particles;
		
		private int _tapStartFrame;
		private int _clueFoundFrame;
		
		private Animation _currentAnimation;
		
		public bool IsPlaying { get { return _currentAnimation.isPlaying; } }

		public bool IsPopupActive
		{
			get { return _frame.activeSelf; }
		}

		protected override void Start()
		{
			foreach (var clueEffectAnimation in _clueEffectAnimations)
			{
				clueEffectAnimation.gameObject.SetActive(false);
			}
			ShowFrame(false);
		}

		protected override void Update()
		{
			if(Input.GetButtonDown("Fire1"))
			{
				_tapStartFrame = Time.frameCount;
			}

			// A press that began on or before the frame the clue was found is ignored, so the tap
			// that found the clue does not also dismiss it.
			if(Input.GetButtonUp("Fire1") && _tapStartFrame > _clueFoundFrame)
			{
				ScreenTappedSignal.Dispatch();
			}
		}

		public void SkipAnimation()
		{
			_currentAnimation.Stop();
		}

		public void ShowFrame(bool state)
		{
			_frame.SetActive(state);
			_darkLayer.SetActive(state);
			_particles.gameObject.SetActive(false);
		}

		/// <summary>
		/// Only the animation whose index equals type is activated and played. If type matches
		/// none, no effect plays and _currentAnimation keeps its previous value.
		/// </summary>
		public void SetupClue(string clueName, Sprite clueIcon, int type)
		{
			_clueFoundFrame = Time.frameCount;
			_icon.sprite = clueIcon;
			_clueName.text = clueName;

			for(var i = 0; i < _clueEffectAnimations.Length; i++)
			{
				_clueEffectAnimations[i].gameObject.SetActive(type == i);

				if(_clueEffectAnimations[i].gameObject.activeSelf)
				{
					_currentAnimation = _clueEffectAnimations[i];
					_currentAnimation.Play();

					StartCoroutine(DeactivateEffectAfterPlaying(_currentAnimation));
				}
			}

			ShowFrame(false);
		}
		
		/// <summary>
		/// Polls once per frame. The Stop call in SkipAnimation ends the loop, so a skipped effect
		/// is hidden on the next frame.
		/// </summary>
		private static IEnumerator DeactivateEffectAfterPlaying(Animation anim)
		{
			while (anim.isPlaying)
			{
				yield return null;
			}

			anim.gameObject.SetActive(false);
		}
		
		public void StartClueFoundEffect()
		{
			gameObject.SetActive(true);
		}

	}
}

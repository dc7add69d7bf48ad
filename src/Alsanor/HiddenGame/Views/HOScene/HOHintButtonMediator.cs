/*
 * Drives a hint button with two timers. _buttonTimer is the cooldown after a hint is used: it
 * fills the view's progress bar and re-enables the button when it expires. _hintTimer is wired
 * only for regular hint buttons and plays an attention animation after HintCoolDownTime seconds
 * without progress. It restarts when an item is found, a game starts, a clue popup closes or the
 * animation ends, and it stops while a clue popup shows.
 */
using System;
using System.Collections;
using System.Linq;
using strange.extensions.mediation.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.HOGame;
using Alsanor.HiddenGame.Model.HOGame.Layout;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Model.Tutorial;
using Alsanor.HiddenGame.Service.Configuration;
using Alsanor.HiddenGame.Util;

namespace Alsanor.HiddenGame.Views.HOScene
{
	public class HOHintButtonMediator : Mediator
	{
		[Inject]
		public HOHintButtonView View { get; set; }
		[Inject]
		public HOHintSignal HOHintSignal { get; set; }
		[Inject]
		public HOSuperHintSignal HOSuperHintSignal { get; set; }
		[Inject]
		public HOShowShopMenuSignal HOShowShopMenuSignal { get; set; }
		[Inject]
		public HOUpdateHintChargesSignal HOUpdateHintChargesSignal { get; set; }
		[Inject]
		public Player Player { get; set; }
		[Inject]
		public HOGameModel HOGameModel { get; set; }
		[Inject]
		public TutorialConfigManager TutorialConfigManager { get; set; }
		[Inject]
		public HOItemFoundSignal HOItemFoundSignal { get; set; }
		[Inject]
		public HOMissedClickSignal HOMissedClickSignal { get; set; }
		[Inject]
		public HOStartGameSignal HOStartGameSignal { get; set; }
		[Inject]
		public HOShowClueFoundPopupSignal HOShowClueFoundPopupSignal { get; set; }
		[Inject]
		public HOClueFoundCompletedSignal HOClueFoundCompletedSignal { get; set; }
		
		
		private Timer _buttonTimer = new Timer();
		private Timer _hintTimer = new Timer();

		public override void OnRegister()
		{
			UpdateHintButton(true, View.isSuperHint);
			View.OnHintButtonClicked.AddListener(HintButtonClicked);
			// Clicks are also routed to CheckOutOfHints, which acts only when the button is
			// unavailable.
			View.GetComponent<PointerListener>().onClick.AddListener(CheckOutOfHints);
			HOUpdateHintChargesSignal.AddListener(UpdateHintCharges);

			if (!View.isSuperHint)
			{
				HOItemFoundSignal.AddListener(ItemFound);
				HOMissedClickSignal.AddListener(ReduceHintTimer);
				HOStartGameSignal.AddListener(RestartHintTimer);
				HOShowClueFoundPopupSignal.AddListener(StopHintTimer);
				HOClueFoundCompletedSignal.AddListener(RestartHintTimer);
			}
		}

		public override void OnRemove()
		{
			_buttonTimer.StopTimer();
			_hintTimer.StopTimer();

			View.OnHintButtonClicked.RemoveListener(HintButtonClicked);
			HOUpdateHintChargesSignal.RemoveListener(UpdateHintCharges);

			if (!View.isSuperHint)
			{
				HOItemFoundSignal.RemoveListener(ItemFound);
				HOMissedClickSignal.RemoveListener(ReduceHintTimer);
				HOStartGameSignal.RemoveListener(RestartHintTimer);
			}

			HOShowClueFoundPopupSignal.RemoveListener(StopHintTimer);
			HOClueFoundCompletedSignal.RemoveListener(RestartHintTimer);
		}

		private void HintButtonClicked(bool isSuperHint)
		{
			// Nothing happens while paused or when every item slot is empty, since there is
			// nothing to hint at.
			if (HOGameModel.Paused || HOGameModel.ActiveObjects.All(activeObj => activeObj == null))
				return;
			
			if (!isSuperHint)
			{
				// Using a regular hint counts as progress and restarts the idle animation timer.
				RestartHintTimer();
				HOHintSignal.Dispatch();
			}
			else
				HOSuperHintSignal.Dispatch();
			
			UpdateHintButton(false, View.isSuperHint);
		}

		private void CheckOutOfHints(PointerListener listener)
		{
			// The shop opens only when the game is not paused, no cooldown remains and the button
			// is unavailable. Outside a cooldown, an unavailable button means no charges are left.
			if (HOGameModel.Paused || _buttonTimer.RemainingTime.TotalSeconds > 0 || View.HintAvailable)
				return;

			HOShowShopMenuSignal.Dispatch(View.isSuperHint ? PlayerItem.SuperHintToken : PlayerItem.HintToken);
		}

		/// <summary>
		/// A status of true ends the cooldown and enables the button only if charges remain. A
		/// status of false starts the View.CoolDownTime cooldown and disables the button. Charges
		/// are re-read from Player each time.
		/// </summary>
		private void UpdateHintButton(bool status, bool isSuperHint)
		{
			if(status)
			{
				_buttonTimer.StopTimer();
			}
			else
			{
				_buttonTimer.StartTimer(View.CoolDownTime, UpdateProgressBar, ButtonTimerTimedUp, updateAsFraction: true);
			}
			var charges = isSuperHint ? Player.SuperHintCharge : Player.RegularHintCharge;
			View.Charges = charges;
			View.HintAvailable = status && charges > 0;
		}

		private void UpdateHintCharges()
		{
			var charges = View.isSuperHint ? Player.SuperHintCharge : Player.RegularHintCharge;
			if (View.Charges != charges)
			{
				View.Charges = charges;
				// Availability here follows the charge count alone, and the animation plays only
				// when the count has changed.
				View.HintAvailable = charges > 0;
				TriggerHintAnimation();
			}
		}

		private void UpdateProgressBar(Timer timer)
		{
			View.UpdateProgressBar(timer.Progress);
		}

		private void ButtonTimerTimedUp()
		{
			UpdateHintButton(true, View.isSuperHint);
		}

		private void StopHintTimer()
		{
			AlsanorDebug.Trace("StopHintTimer");
			StopAllCoroutines();
			_hintTimer.StopTimer();
		}

		private void ItemFound(string name, bool status)
		{
			RestartHintTimer();
		}

		private void RestartHintTimer()
		{
			StopAllCoroutines();
			// Stopping coroutines cancels a running AnimateHint. Sampling the clip at time 0 puts
			// the button back in its starting pose before the idle timer starts again.
			View.gameObject.SampleAnimation(View.animation.clip, 0f);
			View.animation.Stop();
			_hintTimer.StopTimer();
			_hintTimer.StartTimer(View.HintCoolDownTime, TriggerHintAnimation, updateAsFraction: false);
		}

		private void ReduceHintTimer()
		{
			// Each missed click moves the timer one second forward, so the attention animation
			// comes sooner.
			_hintTimer.ElapsedTimeInSeconds += 1;
		}

		private void TriggerHintAnimation()
		{
			// Coroutines cannot be started on an inactive object, so the animation is skipped
			// while the button is hidden.
			if(gameObject.activeInHierarchy)
				StartCoroutine(AnimateHint());
		}

		private IEnumerator AnimateHint()
		{
			View.animation.Play();
			yield return new WaitForSeconds(View.HintAnimationTime);
			View.animation.Stop();
			RestartHintTimer();
		}
	}
}

/*
 * Mediator that turns each ShowDownloadProgressSignal into a visible progress display: when a
 * percent value arrives, it activates its game object and hands the value to the injected
 * DownloadProgressView. The listener is attached on register and detached on removal.
 */
using strange.extensions.mediation.impl;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Alsanor.HiddenGame.Model.Player.Progress;

namespace Alsanor.HiddenGame.Views.DownloadProgress
{
		public class DownloadProgressMediator : Mediator
		{

				[Inject]
				public DownloadProgressView View { get; set; }

				[Inject]
				public ShowDownloadProgressSignal ShowDownloadProgressSignal { get; set; }

				[Inject]
				public Player Player { get; set; }

		  
				public override void OnRegister()
				{
						base.OnRegister();

						ShowDownloadProgressSignal.AddListener(HandleShowDownloadProgress);
				}

				public override void OnRemove()
				{
						ShowDownloadProgressSignal.RemoveListener(HandleShowDownloadProgress);
				}

				/// <summary>
				/// The object is activated before drawing, so the first signal also makes a hidden
				/// bar appear; percent is passed on unchanged as a 0 to 1 fraction.
				/// </summary>
				private void HandleShowDownloadProgress(float percent)
				{
						gameObject.SetActive(true);
						View.ShowProgressPercent(percent);
				}
		}
}

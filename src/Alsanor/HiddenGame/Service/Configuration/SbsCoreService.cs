/*
 * Keeps retrying SBS authentication until it succeeds, then shares the credentials with other
 * services. Update checks the frame clock and, at most once per ten-second interval while not
 * authenticated, calls Authenticate. Authenticate starts an asynchronous request whose outcome is
 * handled on the main thread. On success the credentials go to error analytics and tracking, and
 * the stored force-sync signal is dispatched. On failure the state drops back to NotAuthenticated
 * so a later Update retries, and an invalid-signature error triggers an immediate retry.
 */
using System;
using System.Collections.Generic;
using Alsanor.Services;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.ErrorAnalytics;
using UnityEngine;
using Alsanor.HiddenGame.Controller;
using Promises;
using Alsanor.Tracking;
namespace Alsanor.HiddenGame.Service.Configuration
{
	public class SbsCoreService : MonoBehaviour, ISbsCoreService
	{
		private const float AUTHENTICAT_RETRY_INTERVALL = 10f;
		private const float SYNC_USER_TIMEOUT = 30f;
		private ForceSyncCurrentSaveStateSignal _forceSyncCurrentSaveStateSignal;
		/// <summary>
		/// Starting at float.MaxValue means Update never attempts authentication before Awake has
		/// run.
		/// </summary>
		private float _nextAuthenticate = float.MaxValue;
		public AuthState state { get; private set; }
		public ShowDiskErrorPopUpSignal ShowDiskErrorPopupSignal { private get; set; }
		/// <summary>
		/// The signal is stored for the success handler, and dispatched at once when already
		/// authenticated.
		/// </summary>
		public ForceSyncCurrentSaveStateSignal ForceSyncCurrentSaveStateSignal
		{
			set
			{
				_forceSyncCurrentSaveStateSignal = value;
				if (state == AuthState.Authenticated && value != null)
				{
					_forceSyncCurrentSaveStateSignal.Dispatch();
				}
			}
		}
		private void Awake()
		{
			state = AuthState.NotAuthenticated;
			// Setting the deadline one second in the past makes the first Update attempt
			// authentication at once; at time 0 the deadline is -1, and 0 > -1.
			_nextAuthenticate = UnityEngine.Time.time - 1f;
		}
		private void Update()
		{
			float now = UnityEngine.Time.time;
			if (state != AuthState.Authenticated && now > this._nextAuthenticate)
			{
				if (state != AuthState.Authenticating)
				{
					this.Authenticate();
				}
				// The deadline advances even while a request is in flight, so a slow request only
				// delays the next check by ten seconds instead of starting a second request.
				this._nextAuthenticate = now + SbsCoreService.AUTHENTICAT_RETRY_INTERVALL;
			}
		}
		private void Authenticate()
		{
			// This guard also covers the direct call from the failure handler.
			if (state == AuthState.Authenticated || state == AuthState.Authenticating)
			{
				return;
			}
			state = AuthState.Authenticating;
			int retryCount = 5;
			SBS.Authentication.AuthenticateAsync(retryCount).QueueOnMainThread(new Promise<bool>.Fulfilled(this.HandleAuthentificatePromiseFulfilled), new Promise<bool>.Failed(this.HandleAuthentificatePromiseFailed), null);
		}
		private void HandleAuthentificatePromiseFulfilled(bool success)
		{
			this.state = ((!success) ? AuthState.NotAuthenticated : AuthState.Authenticated);
			if (success)
			{
				Alsanor.Services.ErrorAnalytics.ErrorAnalytics.UpdateSbsInfo(SBS.Credentials.device_id, SBS.Credentials.user_id);
				Alsanor.Tracking.Tracking.sbsUserId = SBS.Credentials.user_id;
				if (this._forceSyncCurrentSaveStateSignal != null)
				{
					this._forceSyncCurrentSaveStateSignal.Dispatch();
				}
				AlsanorDebug.LogFormatted("SBS : AUTHENTIFICATION SUCCESSFUL [USER_ID = {0}, DEVICE_ID = {1}]", new object[]
				{
					SBS.Credentials.user_id,
					SBS.Credentials.device_id
				});
			}
			else
			{
				AlsanorDebug.Trace(new object[]
				{
					"SBS : AUTHENTIFICATION FAILED"
				});
			}
		}
		private void HandleAuthentificatePromiseFailed(Exception error)
		{
			this.state = AuthState.NotAuthenticated;
			AlsanorDebug.Trace(new object[]
			{
				"SBS : AUTHENTIFICATION ERROR " + error.Message
			});
			if (error is SbsInvalidSignatureException)
			{
				// Stored credentials are cleared for every signature error except one whose
				// message mentions a full disk; in that case only the retry below runs.
				if (!error.Message.ContainsIgnoreCase("disk full"))
				{
					SbsInvalidSignatureException ex = (SbsInvalidSignatureException)error;
					Log.Warning(error.GetType().Name, error.Message, new Dictionary<string, object>
					{
						{
							"file",
							ex.fileName
						},
						{
							"content",
							ex.content
						},
						{
							"failedSignature",
							ex.failedSignature
						}
					});
					Alsanor.Services.SBS.ClearCredentials();
				}
				// The state was already reset to NotAuthenticated above, so this call passes the
				// guard and starts a new request without waiting for Update.
				this.Authenticate();
			}
		}
	}
}

/*
 * Shows and hides a native Android progress spinner and tracks how long it stays up. ShowSpinner
 * and HideSpinner set whether it is wanted, and registered suppressor objects keep it hidden.
 * UpdateSpinner combines the two and starts or stops a seconds counter driven by the tick service.
 * Past the error limit a hang is logged once per showing, and past the popup limit a
 * GameHangsException is dispatched. Breadcrumbs go straight to error analytics, or are buffered
 * and flushed by a background thread once analytics is initialized.
 */
using UnityEngine;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using Alsanor.HiddenGame.Controller;


using Time = Alsanor.Threadsafe.Time;

namespace Alsanor.HiddenGame.Android
{
    public class ProgressSpinner
    {
		static ShowDiskErrorPopUpSignal errorPopupSignal;
        static Service.ITickService tickService;

		/// <summary>
		/// Limits the hang error to one log per spinner period; StopTimer clears it.
		/// </summary>
		static bool errorLoggedForPeriod = false;

		public class GameHangsException : System.Exception {}

        public static int MAX_WAIT_TILL_ERROR = 45;

        public static int MAX_WAIT_TILL_POPUP = 60;

        /// <summary>
        /// Seconds the spinner has been shown. A value of -1 means the timer is stopped, and
        /// StartTimer and StopTimer check for it so they do not start or stop twice.
        /// </summary>
        private static int timePassed = -1;

        private static List<UnityEngine.GameObject> allSuppressors = new List<UnityEngine.GameObject>();
        private static bool isVisible = false;

        public static void AddSuppressor(UnityEngine.GameObject suppressor)
        {
            // Duplicates are ignored, so a single Remove undoes any number of Adds for the same
            // object.
            if(!allSuppressors.Contains(suppressor)) {
                allSuppressors.Add(suppressor);
                UpdateSpinner();
			}
        }
        
        public static void RemoveSuppressor(UnityEngine.GameObject suppressor)
        {
            if(allSuppressors.Remove(suppressor)) {
                UpdateSpinner();
			}
        }

        public static void ShowSpinner()
        {
            isVisible = true;
            UpdateSpinner();
        }

        public static void HideSpinner()
        {
            isVisible = false;
            UpdateSpinner();
        }

		private static void UpdateSpinner()
		{
            AddBreadcrumb(string.Format("[{0}] Updating ProgressSpinner. isVisible = {1}, allSuppressors = {2}", 
                                        Time.Now().ToLongTimeString (), isVisible, AlsanorDebug.EnumerableToString(allSuppressors.Select(s => s.name))));
            // The spinner shows only when wanted and unsuppressed. For example, ShowSpinner with
            // one suppressor registered hides it, and removing that suppressor then shows it and
            // starts counting from 0.
            if (isVisible && allSuppressors.Count == 0) {
				InternalShowSpinner ();
                StartTimer();
			} else {
				InternalHideSpinner ();
				StopTimer();
			}
		}

		private static void StartTimer() {
			if(timePassed == -1) {
				timePassed = 0;
                AddBreadcrumb(string.Format("[{0}] ProgressSpinner started.", Time.Now().ToLongTimeString ()));
				if (tickService != null) {
                    tickService.SecondsUpdateSignal.AddListener (HandleSecondsUpdate);
				}
			}
		}

		private static void StopTimer() {
			// Without a tick service no listener is attached yet, so only the count is reset.
			if (timePassed != -1) {
				errorLoggedForPeriod = false;
                if (tickService != null) {
                    tickService.SecondsUpdateSignal.RemoveListener (HandleSecondsUpdate);
                }
                AddBreadcrumb(string.Format("[{0}] ProgressSpinner stopped{1} after {2:0.00} seconds.",
                                            Time.Now ().ToLongTimeString(), isVisible && !allSuppressors.IsNullOrEmptyCollection() ? " (supressed by " + AlsanorDebug.EnumerableToString(allSuppressors) + ")" : string.Empty, 
                                            timePassed));
                 if (timePassed > MAX_WAIT_TILL_ERROR) {
                    Alsanor.Services.ErrorAnalytics.Log.Info ("Game not hanging anymore");
                }
                timePassed = -1;
			}
		}

        public static void SetTickServiceAndErrorSignal(Service.ITickService ts, ShowDiskErrorPopUpSignal signal)
        {
            // If the timer started before any tick service existed, this attaches the listener
            // that StartTimer skipped, so counting begins late rather than never.
            if (tickService == null && ts != null && timePassed != -1) {
                ts.SecondsUpdateSignal.AddListener (HandleSecondsUpdate);
            }
            errorPopupSignal = signal;
            tickService = ts;
        }
        
        private static void HandleSecondsUpdate(float delta)
        {
            // With the limits 45 and 60, the tick that brings the count to 46 logs the error.
            // Every tick from a count of 61 onward dispatches the popup signal again.
            if (++timePassed > MAX_WAIT_TILL_ERROR && !errorLoggedForPeriod) {
					errorLoggedForPeriod = true;
					Alsanor.Services.ErrorAnalytics.Log.Error ("Game hangs!");
                }
            if (timePassed > MAX_WAIT_TILL_POPUP) {
                errorPopupSignal.Dispatch(new GameHangsException());
            }
        }

        private static void AddBreadcrumb(string crumb)
        {
            if (Alsanor.Services.ErrorAnalytics.ErrorAnalytics.isInitialized) {
                Alsanor.Services.ErrorAnalytics.ErrorAnalytics.AddBreadcrumb(crumb);
            } else {
                bool shouldStartThread = false;
                // The buffer is shared with the flush thread, so it is checked and filled under
                // its lock. Only a crumb that finds it empty starts a new flush thread.
                lock (crumbs) {
                    if (crumbs.IsNullOrEmptyCollection()) {
                        shouldStartThread = true;
                    }
                    crumbs.Add(crumb);
                }

                if (shouldStartThread) {
                    new Thread (InitializedCheckForErrorAnalytics).Start ();
                }
            }
        }

		private static void InternalShowSpinner()
        {
			// The using block disposes the Java class reference after the single static call.
			using ( AndroidJavaClass unityClass = new AndroidJavaClass ("com.alsanor.agentalice.progressspinner.ProgressSpinner"))
			{
                if (unityClass != null)
                {
                    unityClass.CallStatic ("ShowProgressSpinner");
				}
			}
		}

        private static void InternalHideSpinner()
        {
			using ( AndroidJavaClass unityClass = new AndroidJavaClass ("com.alsanor.agentalice.progressspinner.ProgressSpinner"))
			{
                if (unityClass != null)
                {
                    unityClass.CallStatic ("HideProgressSpinner");
				}
			}
		}

        static private List<string> crumbs = new List<string>();
        private static void InitializedCheckForErrorAnalytics()
        {
            // Polls every 50 ms on the background thread until analytics is ready, then sends and
            // clears the buffered crumbs under the lock.
            while (!Alsanor.Services.ErrorAnalytics.ErrorAnalytics.isInitialized) {
                Thread.Sleep (50);
            }

            lock (crumbs) {
                foreach (var crumb in crumbs) {
                    Alsanor.Services.ErrorAnalytics.ErrorAnalytics.AddBreadcrumb(crumb);
                }
                crumbs.Clear();
            }
        }
    }
}

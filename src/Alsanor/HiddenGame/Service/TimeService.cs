/*
 * Keeps a server-corrected UTC clock. It reads the Date header from an HTTP time endpoint, stores
 * that value together with the local moment it arrived, and derives CurrentTime by adding the
 * local time elapsed since then. Awake starts the first fetch, Update retries whenever no valid
 * time is held and no fetch is running, and resuming from pause refetches when the clock appears
 * to have jumped. FetchTime runs inside a promise action and calls GetNISTDate repeatedly until a
 * date parses or the total timeout passes. The updating flag stops UpdateAsync from starting a
 * second fetch and makes it hand back the pending promise instead.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;

using UnityEngine;

using Promises;

using Alsanor.Threadsafe;
using Alsanor.Services.ErrorAnalytics;
using Alsanor.HiddenGame.Util;

using Time = Alsanor.Threadsafe.Time;

namespace Alsanor.HiddenGame.Service
{
    public class TimeService : MonoBehaviour, ITimeService
    {
        private static readonly string TIME_SERVER = Constants.SbsConstants.Server("https://api.timeserver.example/time");
        private const int TIMEOUT_SECONDS_TOTAL = 10;
        private const int TIMEOUT_MILLISECONDS_SINGLE_REQUEST = 1000;
        
        // http://support.microsoft.com/kb/q180897 Nist.gov throttle file access to once every 1/2th second
        private const int WAIT_MILLISECONDS = 500;
        
        // see: http://www.timeanddate.com/worldclock/clientsettime.html
        // Accuracy is +/- less than 1 second, 99% of the time
        private const int INVALIDATE_BUFFER = 5;

        /// <summary>
        /// Local UTC moment when lastCorrectTime was stored; CurrentTime measures elapsed time from
        /// here.
        /// </summary>
        private DateTime lastTimeUpdated;

        /// <summary>
        /// DateTime.MinValue means no valid server time, and both IsValid and CurrentTime depend on
        /// this marker.
        /// </summary>
        private DateTime lastCorrectTime;
        private DateTime timeBeforePaused;

        private bool updating;

        /// <summary>
        /// Earliest time since startup at which the next request may go out; GetNISTDate sleeps
        /// until then.
        /// </summary>
        private TimeSpan nextUpdateTime = TimeSpan.Zero;

        private float sessionStartTime;

        public DateTime CurrentTime
        {
            get {
                // Example: the server reported 12:00:00 when local UTC was 11:58:00, so two local
                // minutes later this returns 12:02:00. Without a valid fetch it returns
                // Time.UtcNow() directly.
                return IsValid ? 
                        lastCorrectTime + (DateTime.UtcNow - lastTimeUpdated)
                        : Time.UtcNow();
            }
        }

        public bool IsValid {
            get { return lastCorrectTime != DateTime.MinValue; }
        }

        public float SecondsSinceSessionStart {
            get { return UnityEngine.Time.time - sessionStartTime; }
        }

        private Promise<DateTime> promise;

        private bool _editorPausedFlag;

        private void Awake()
        {
            sessionStartTime = UnityEngine.Time.time;
            UpdateAsync (TIMEOUT_SECONDS_TOTAL);

            SetupEditorCallbacks ();
        }

        private void Update()
        {
            if (!IsValid && !updating) {
                UpdateAsync (TIMEOUT_SECONDS_TOTAL);
            }
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                timeBeforePaused = CurrentTime;
            }
            else
            {
                // Resuming resets the session start, so SecondsSinceSessionStart counts from the
                // resume.
                sessionStartTime = UnityEngine.Time.time;

                var currentTime = CurrentTime;

                // if currentTime < timeBeforePaused device time has been changed
                //                 
                // OR
                //
                // if currentTime.Subtract (timeBeforePaused).Seconds
                // tolerance of about 5 sec.
                // and forcing an update
                if (currentTime < timeBeforePaused || currentTime.Subtract (timeBeforePaused).TotalSeconds > INVALIDATE_BUFFER)
                {
                    // Example: paused at 10:00:00 and resumed at 10:00:07 gives 7 seconds, which
                    // is above INVALIDATE_BUFFER of 5, so a refetch starts.
                    AlsanorDebug.Trace("Server Time invalidated, will update again.");
                    // force update because device time changed back into the future again
                    //
                    // This is a corner case will never happen in a real
                    // environment i guess, but it is nice to have this freedom
                    UpdateAsync (TIMEOUT_SECONDS_TOTAL);
                }
            }
        }

        private void SetupEditorCallbacks()
        {
            
        }

        public Promise<DateTime> UpdateAsync(int timeoutSeconds)
        {
            // While a fetch is running, the existing promise is returned, so concurrent callers
            // share one result.
            if (!updating) {
                promise = Promise.WithAction<DateTime> ( () => { return FetchTime (timeoutSeconds); } );
            }

            return promise;
        }

        private DateTime FetchTime(int timeoutSeconds)
        {
            updating = true;

            // Clearing the time first makes IsValid false for the whole fetch, so CurrentTime uses
            // local time in the meantime.
            lastCorrectTime = DateTime.MinValue;

            DateTime nistTime;
            DateTime timeoutDate = Time.UtcNow().AddSeconds(timeoutSeconds);
            // Each attempt waits out the request spacing and has a one-second request timeout. If
            // no attempt succeeds before timeoutDate, MinValue is stored and IsValid stays false,
            // which lets Update start another fetch.
            do
            {
                nistTime = GetNISTDate();
            }
            while (nistTime==DateTime.MinValue && Time.UtcNow() < timeoutDate );

            // The local time is stamped after the loop, so elapsed time is measured from when the
            // result arrived.
            lastTimeUpdated = Time.UtcNow();

            lastCorrectTime = nistTime;
            updating = false;
            
            return nistTime;
        }

        private DateTime GetNISTDate()
        {
            DateTime result = DateTime.MinValue;
            try {
                TimeSpan currentTime = TimeHelper.TimeSpanSinceStartup;
                if (currentTime < nextUpdateTime) {
                    // Example: the next request is allowed at 3.2 s since startup and it is now
                    // 3.0 s, so the thread sleeps 200 ms.
                    int millisecondsWait = (int) nextUpdateTime.Subtract(currentTime).TotalMilliseconds;
                    Thread.Sleep(millisecondsWait);
                }
                var request = (HttpWebRequest)WebRequest.Create(TIME_SERVER);
                request.Timeout = TIMEOUT_MILLISECONDS_SINGLE_REQUEST;

                using (var response = (HttpWebResponse)request.GetResponse()) {
                    result = GetDateTimeFromResponse(response);
                }
            } catch (WebException webEx) {
                // An error status can still carry a response whose Date header is read the same
                // way.
                using (var response = (HttpWebResponse)webEx.Response)
                {
                    result = GetDateTimeFromResponse(response);
                }
            } catch {
                //Ignore all other exceptions
            }

            // This is set after every attempt, successful or not, so requests stay at least
            // WAIT_MILLISECONDS apart.
            nextUpdateTime = TimeHelper.TimeSpanSinceStartup.Add(TimeSpan.FromMilliseconds(WAIT_MILLISECONDS));
            
            return result;
        }

        private DateTime GetDateTimeFromResponse (HttpWebResponse response)
        {
            try {
                // A missing header or a parse failure yields MinValue, which FetchTime treats as a
                // failed attempt.
                DateTime parsedDate = DateTime.Parse (response.Headers ["Date"]);
                return parsedDate.ToUniversalTime ();
            } catch {
                return DateTime.MinValue;
            }
        }
    }
}

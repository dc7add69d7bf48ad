/*
 * Drives session checks from Unity's frame loop. After Setup, the first Update calls the service
 * synchronously and keeps retrying until a check succeeds. After that, elapsed frame time is
 * accumulated and an asynchronous check starts each time the interval is reached. Its results come
 * back on the main thread. A false result aborts the session, and a networking failure stops it as
 * having no connection. Other exceptions are counted, and once the count reaches the allowed
 * number the next Update aborts. Stopping or aborting pauses the behaviour and deactivates its
 * GameObject.
 */
using System;
using UnityEngine;
using Alsanor.Services.Core.Exceptions;
using Promises;

namespace Alsanor.Services.Session
{
    public class SbsSessionBehaviour : MonoBehaviour
    {
        public const int DEFAULT_MILLISECONDS_TO_CHECK = 2000;
        public const int DEFAULT_ALLOWED_FAILURES = 3;

        protected bool         _firstCheck;
        protected int          _millisecondsToCheck;
        protected int          _allowedFailures;

        protected int          _milliseconds;
        protected int          _failures;

        /// <summary>
        /// Starts true so Update does nothing until Setup has supplied a service.
        /// </summary>
        protected bool         _paused = true;
        protected ISbsSessionService _service;

        public SbsSessionBehaviour () {}

        public void Setup(ISbsSessionService service, int millisecondsToCheck = 0, int allowedFailures = 0)
        {
            _firstCheck = true;
            _paused = false;

            _service = service;
            _milliseconds = _failures = 0;
            // Zero means use the default; for example Setup(service, 0, 5) checks every 2000 ms
            // and allows 5 failures.
            _millisecondsToCheck = millisecondsToCheck == 0 ? DEFAULT_MILLISECONDS_TO_CHECK 
                : millisecondsToCheck;
            _allowedFailures = allowedFailures == 0 ? DEFAULT_ALLOWED_FAILURES 
                : allowedFailures;
        }

        /// <summary>
        /// Clears both the timer and the failure count on every pause or resume; the _paused flag
        /// is left unchanged.
        /// </summary>
        public void OnApplicationPause (bool paused) 
        {
            _milliseconds = _failures = 0;
        }

        public void Update()
        {
            if (_paused)
            {
                return;
            }

            // The limit is tested before any check, so after the third counted failure (with
            // defaults) the abort happens on the following frame.
            if (_failures >= _allowedFailures)
            {
                AbortSession();
                return;
            }

            // do the as-soon-as-possible-session-update
            if (_firstCheck)
            {
                // Blocks the frame until the service answers. _firstCheck is cleared only on
                // success, so after a counted failure the first check runs again on the next
                // frame.
                FirstSessionCheck();
                return;
            }

            // At 60 fps each frame adds 16 ms, since 16.67 is truncated, so with the default
            // interval a check starts after about 125 frames.
            _milliseconds += GetTimeElapsed();
            // do the rest of the session checks
            if (_milliseconds >= _millisecondsToCheck)
            {
                SubsequentSessionCheck();
            }
        }

        protected virtual void FirstSessionCheck()
        {
            try
            {
                bool success = _service.CheckSession(true);
                ProcessCheckResult(success);
                Debug.Log("SESSION: FirstSessionCheck - success : " + success);
            }
            catch (SbsNetworkingRequestFailedException)
            {
                Debug.Log("SESSION: FirstSessionCheck - ERROR NO CONNECTION");
                StopNoConnectionSession();
            }
            catch (Exception error)
            {
                Debug.Log("SESSION: FirstSessionCheck - ERROR");
                ProcessCheckFailure(error);
            }
        }

        /// <summary>
        /// The timer restarts as soon as the request is queued, not when its result arrives.
        /// </summary>
        protected virtual void SubsequentSessionCheck()
        {
            _service.CheckSessionAsync(false)
                .QueueOnMainThread(ProcessCheckResult, ProcessCheckFailure);

            _milliseconds = 0;
        }

        protected virtual void ProcessCheckResult(bool success)
        {
            if (success)
            {
                _failures = 0;
                _firstCheck = false;
            }
            else
            {
                AbortSession();
            }
        }

        /// <summary>
        /// Only non-network exceptions count toward the abort limit; a networking failure ends the
        /// session at once.
        /// </summary>
        protected virtual void ProcessCheckFailure(Exception error)
        {
            if (error is SbsNetworkingRequestFailedException)
            {
                StopNoConnectionSession();
                return;
            }
            _failures++;
        }

        protected virtual void StopNoConnectionSession()
        {
            _paused = true;
            _service.StopNoConnectionSession();
            gameObject.SetActive(false);
        }

        protected virtual void AbortSession()
        {
            _paused = true;
            _service.AbortSession();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Converts Unity's frame delta from seconds to whole milliseconds, truncating fractions.
        /// </summary>
        protected virtual int GetTimeElapsed()
        {
            return (int)(Time.deltaTime * 1000);
        }
    }
}

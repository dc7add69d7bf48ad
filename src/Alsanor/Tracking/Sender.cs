/*
 * Sends queued tracking URLs from a background SenderWorker thread, while the owner's Update loop
 * acts as a watchdog for that thread. Init must run first: it stores the shared IRequestQueue,
 * starts the worker and schedules the first health check. Queue only adds URLs to the shared
 * queue, and the worker drains it. Every CheckHealthThreadDelay seconds, Update restarts the
 * worker if its thread died without being asked to stop. Pausing stops the worker and persists the
 * queue, and resuming starts a new worker.
 */
using System.Threading;
using Alsanor.Threadsafe;
using Alsanor.Tracking;
using Alsanor.Tracking.Parameters;
using Alsanor.Tracking.Tools;

namespace Alsanor.Tracking
{
    public class Sender : ILifeCycleReceiver
    {
        protected Thread _workerThread;
        protected SenderWorker _worker;
        protected IRequestQueue _requestQueue;

        private bool _isInitialized = false;
        private bool _isRunning = false;
        /// <summary>
        /// Starts at a huge value so Update never runs a health check before Init sets a real
        /// deadline.
        /// </summary>
        protected double _timeToNextCheckThreadHealth = float.MaxValue;

        protected static double CheckHealthThreadDelay = 60.0;

        public Sender()
        {}

        public void Init(IRequestQueue requestQueue)
        {
            Log.Info("TRACKING SENDER : INITIALIZING");
            _requestQueue = requestQueue;

            StartNewWorker();

            _timeToNextCheckThreadHealth = Time.EpochTime() + CheckHealthThreadDelay;
            _isInitialized = true;
            _isRunning = true;
        }

        public virtual void Queue(string url)
        {
            _requestQueue.Enqueue(url);
        }

        public void Awake()
        {}

        protected virtual void StartNewWorker()
        {
            Log.Info("TRACKING SENDER : STARTING WORKER");
            // The old worker is only flagged, not joined, so its thread may still be finishing a
            // send while the new thread starts on the same queue.
            if (_worker != null)
            {
                _worker.RequestStop();
            }

            _worker = new SenderWorker(_requestQueue);
            _workerThread = new Thread(_worker.DoWork);
            _workerThread.Start();
        }

        public void Start()
        {}

        public void Update(float deltaTime)
        {
            // check health every 60 sec
            double now = Time.EpochTime();
            if (now > _timeToNextCheckThreadHealth)
            {
                if (WorkerOrThreadIsDead())
                {
                    Log.Warning("TRACKING SENDER : WORKER DIED => RESTARTING");
                    StartNewWorker();
                }

                // Rescheduled after each check whether or not a restart happened, so checks run at
                // most once per 60 s of epoch time.
                _timeToNextCheckThreadHealth = now + CheckHealthThreadDelay;
            }
        }

        private bool WorkerOrThreadIsDead()
        {
            // A worker that was asked to stop does not count as dead, and nothing counts while
            // paused, so a deliberate stop is never undone here.
            return _isRunning &&
                (_worker == null || (!_worker.IsRequestedToStop() &&
                 (_workerThread == null || !_workerThread.IsAlive)));
        }

        public void OnApplicationPause(bool paused)
        {
            if (!_isInitialized)
            {
                return;
            }

            if (paused == false)
            {
                _isRunning = true;
                if (_worker == null)
                {
                    StartNewWorker();
                }
            }
            else
            {
                // Runs before _isRunning is cleared so that unsent URLs are stopped and written
                // while the watchdog is still disabled.
                FinishSending();
                _isRunning = false;
            }
        }

        protected virtual void FinishSending()
        {
            if (_worker != null)
            {
                _worker.RequestStop();
                _worker = null;
            }

            // Persists whatever is still queued, including URLs the stopped worker never reached.
            _requestQueue.Write();
        }
    }
}

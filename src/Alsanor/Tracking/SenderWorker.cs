/*
 * Drains a shared IRequestQueue on a background thread, one URL at a time, using HTTP GET. DoWork
 * peeks at the head, sends it, and removes it only after a 200 or 202 reply, so a failed URL stays
 * at the head and is retried after a pause. Stopping is cooperative: RequestStop sets a volatile
 * flag that both the loop and the one-second sleep steps poll. Each send result also overwrites
 * the global NetworkStatus.
 */
using System.Net;
using System.Threading;

using Alsanor.Tracking.Parameters;
using Alsanor.Tracking.Tools;

using System;
using Alsanor.Tracking;

namespace Alsanor.Tracking
{
    public class SenderWorker
    {
        /// <summary>
        /// On an empty queue, waits up to 21 s but wakes within a second of a URL appearing or of a
        /// stop request.
        /// </summary>
        private const int EMPTY_WORKER_WAITING_TIME_SECONDS = 21;
        private const int REQUEST_FAILED_WAITING_TIME_SECONDS = 9;
        private const int NETWORK_REQUEST_TIMEOUT_SECONDS = 23;

        protected IRequestQueue _queue;
        /// <summary>
        /// Volatile because it is written by the main thread and read by the worker thread.
        /// </summary>
        private volatile bool _shouldStop = false;

        public SenderWorker(IRequestQueue queue)
        {
            _queue = queue;
        }

        public void RequestStop()
        {
            _shouldStop = true;
        }

        public bool IsRequestedToStop()
        {
            return _shouldStop;
        }

        public void DoWork()
        {
            string request = null;
            while (!_shouldStop)
            {
                bool queueIsEmpty = false;

                request = _queue.Peek();

                queueIsEmpty = (request == null);
                if (queueIsEmpty)
                {
                    Sleep(EMPTY_WORKER_WAITING_TIME_SECONDS, () => {return (_queue.Peek() != null) || _shouldStop;});
                }
                else
                {
                    bool innerRequestSuccess = SendRequestAndRemoveFromQueue(request);
                    SetNetworkStatus(innerRequestSuccess);

                    if (!_shouldStop && !innerRequestSuccess)
                    {
                        // Only a stop request ends this wait early, so a URL that keeps failing is
                        // retried about every 9 s, plus up to 23 s for the request itself.
                        Sleep(REQUEST_FAILED_WAITING_TIME_SECONDS, () => {return _shouldStop;});
                    }
                }
            }
        }

        protected virtual bool SendRequestAndRemoveFromQueue(string url)
        {
            bool requestSuccess = SendRequest(url);

            if (requestSuccess)
            {
                // Removes by URL value, and a miss is only logged; the send still counts as a
                // success.
                bool requestWasDeletedFromQueue = _queue.Dequeue(url);
                if (!requestWasDeletedFromQueue)
                {
                    Log.Info("TRACKING SENDER : AN URL THAT CAN'T BE FOUND IN QUEUE WAS SEND");
                }
            }
            else
            {
                Log.Info("TRACKING SENDER : SERVER ERROR");
            }

            return requestSuccess;
        }

        protected virtual bool SendRequest(string url)
        {
            try
            {
                // Any exception is caught below and yields false, for example a timeout, a
                // WebException for an error status, or a null cast for a non-HTTP URL.
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;

                request.Method = "GET";
                request.Timeout = NETWORK_REQUEST_TIMEOUT_SECONDS * 1000; // timeout in mseconds

                using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                {
                    // Only 200 and 202 count as success; other statuses such as 204 fall through
                    // to false.
                    if (response != null && (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.Accepted))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Info("TRACKING SENDER : FAILED TO SEND REQUEST " + ex.Message);
            }

            return false;
        }

        private static void SetNetworkStatus(bool success)
        {
            int id = success ? NetworkStatus.STATUS_SUCCESS : NetworkStatus.STATUS_FAILED;
            NetworkStatus.status = (NetworkStatus.NetworkStatusId) id;
        }

        // breaks sleep in the second step if condition is met
        protected virtual void Sleep(int timeSeconds, Func<bool> shouldWakeUp)
        {
            // Each step sleeps before testing, so the earliest wake is after 1 s. For example,
            // with Sleep(21, …) and a URL queued at 4.5 s, the wait returns at 5 s.
            for (int i = 0; i < timeSeconds; i++)
            {
                Thread.Sleep(1000); // 1 sec
                if (shouldWakeUp())
                {
                    break;
                }
            }
        }
    }
}

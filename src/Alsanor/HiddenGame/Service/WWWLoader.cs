/*
 * Loads bundles, text, bytes and audio with Unity's WWW, prefixing every relative URL with
 * _prefix. When the loader is built as bundled, the prefix points into streaming assets; otherwise
 * it is empty and relative URLs are used as given. Bundle and text failures are logged and
 * reported to callbacks as null. Byte loading retries until an overall timeout and throws
 * WWWException once that time is exceeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Promises;
using Alsanor.HiddenGame.Android;
using Alsanor.Services.ErrorAnalytics;
using Alsanor.HiddenGame.Service.CDNService;

namespace Alsanor.HiddenGame.Service
{
    public class WWWLoader : BaseLoader
    {
        private String _prefix = String.Empty;

        public WWWLoader(bool bundled)
        {
            if (bundled)
            {
                _prefix = (Application.platform != RuntimePlatform.Android ? "file://" : String.Empty) 
                        + Application.streamingAssetsPath + "/";
            }
        }

        private static Boolean isLocked = false;

        public override IEnumerator LoadAssetBundle(string relativeUrl, Action<AssetBundle> callback)
        {
            var url = _prefix + relativeUrl;

            AlsanorDebug.Trace("Load asset bundle: " + url);

            // With version 0, a bundle already cached for this URL at that version is reused
            // instead of being downloaded again.
            using (WWW www = WWW.LoadFromCacheOrDownload(url, 0))
            { 
                yield return www;

                if (www.error == null)
                {
                    callback(www.assetBundle);
                }
                else
                {
                    AlsanorDebug.LogWarning(www.error, url);
                    callback(null);
                }

                isLocked = false;
            }
        }

        public override void LoadTextAsync(string relativeUrl, Action<string> callback)
        {
            var loadTextPromise = Promise.WithCoroutine<string>(() => LoadTextCoroutine(relativeUrl));
            loadTextPromise.OnFulfilled += (result) => callback(result);
            loadTextPromise.OnFailed += (error) => callback(null);
        }

        public override void LoadAudioClip(string relativeUrl, Action<AudioClip> callback)
        {
            var url = _prefix + relativeUrl;

            var loadAudioPromise = Promise.WithCoroutine<AudioClip>(() => LoadAudioClipRoutine(url));
            loadAudioPromise.OnFulfilled += (result) => callback(result);
        }

        /// <summary>
        /// Each attempt polls every 0.1 s. The stall clock restarts whenever progress rises, so an
        /// attempt is dropped only after timeoutInSeconds without progress. New attempts start only
        /// while the total time since the first is within the timeout, e.g. with 10 s, a retry
        /// cannot begin after 10 s. The bytes are yielded as a value.
        /// </summary>
        public IEnumerator LoadBytesCoroutine(string relativeUrl, float timeoutInSeconds, Action<float> progressCallback = null)
        {
            var url = _prefix + relativeUrl;
            var wait = new WaitForSeconds(0.1f);
            float started = Time.time;
            var success = false;

            while (!success && !HasTimeout(timeoutInSeconds, started))
            {
                WWW www = new WWW(url);
                float timeOfLastProgress = Time.time;
                float progress = www.progress;
                while (!www.isDone && !HasTimeout(timeoutInSeconds, timeOfLastProgress))
                {
                    yield return wait;

                    if (www.progress > progress)
                    {
                        SendProgressUpdate(www, progressCallback);
                        timeOfLastProgress = Time.time;
                        progress = www.progress;
                    }
                }

                if (www.isDone && www.error == null)
                {
                    yield return www.bytes;
                    success = true;
                }

                // Every attempt's WWW is disposed, finished or abandoned, before the next retry.
                DisposeWWW(www);
            }

            if (!success)
            {
                // WWW failed after several retries
                throw new WWWException(string.Format("Timeout ({0}s) while trying to load: {1}", timeoutInSeconds, url));
            }

        }
        /// <summary>
        /// Strictly greater: with timeout 5 and start 2, time 7 is not yet a timeout, but 7.1 is.
        /// </summary>
        private  bool HasTimeout(float timeout, float startTime)
        {
            return timeout < Time.time - startTime;
        }

        private void SendProgressUpdate(WWW www, Action<float> progressUpdate)
        {
            // Progress is reported only to a supplied callback and only while the request has no
            // error.
            if(progressUpdate != null && www.error == null)
            {
                progressUpdate(www.progress);
            }
        }

        private void DisposeWWW(WWW www)
        {
            // A failed disposal is only logged, so it cannot end the retry loop in
            // LoadBytesCoroutine.
            try
            {
                WWWDisposerService.Instance.Dispose(www);
            }
            catch(Exception ex)
            {
                Log.Warning(ex);
            }
        }

        private IEnumerator LoadTextCoroutine(String relativeUrl)
        {
            var url = _prefix + relativeUrl;

            using (WWW www = new WWW(url))
            {
                yield return www;

                if (www.error == null)
                {
                    // The text is yielded as the coroutine's last value.
                    yield return www.text;
                }
                else
                {
                    AlsanorDebug.LogWarning(www.error, url);
                    // Errors surface as an exception; LoadTextAsync then calls back with null.
                    throw new WWWException(www.error + "|" + url);
                }
            }
        }
    }

    public class WWWException : Exception
    {
        /// <summary>
        /// Logs the message when constructed, so each thrown WWWException is logged even if
        /// something catches it.
        /// </summary>
        public WWWException(String message) : base(message)
        {
            
            AlsanorDebug.LogWarning(message);
        }
    }
}

/*
 * Defers disposal of WWW requests until they finish. Dispose only queues a request. A hidden
 * GameObject that persists across scene loads ticks every few seconds, disposes the requests
 * reporting isDone, and drops them from the queue. Its name shows the pending count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.HiddenGame.Service.CDNService
{
    public class WWWDisposerService
    {
        private WWWDisposerService()
        {
            CreateProxy();
        }

        /// <summary>
        /// Created on first access, which also creates a GameObject, so that access must happen on
        /// Unity's main thread.
        /// </summary>
        private static WWWDisposerService _instance;

        public static WWWDisposerService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WWWDisposerService();
                }
                return _instance;
            }
        }

        GameObject proxy;

        List<WWW> queue = new List<WWW>();

        public void Dispose(WWW www)
        {
            queue.Add(www);
            UpdatePendingDisposes();
        }

        void CreateProxy()
        {
            proxy = new GameObject();
            // Keeps the proxy out of saved scenes in the editor.
            proxy.hideFlags = HideFlags.DontSaveInEditor;

            var monoBridge = proxy.AddComponent<WWWDisposerProxy>();
            monoBridge.Tick += HandleTick;

            UpdatePendingDisposes();
        }

        void HandleTick()
        {
            for (int i = 0; i < queue.Count; i++)
            {
                if (queue[i].isDone)
                {
                    queue[i].Dispose();
                    // Stepping i back after RemoveAt keeps the element that slid into slot i from
                    // being skipped.
                    queue.RemoveAt(i--);
                }
            }

            UpdatePendingDisposes();
        }

        void UpdatePendingDisposes()
        {
            proxy.name = string.Format("WWWDisposerProxy - {0}", queue.Count);
        }
    }

    public class WWWDisposerProxy : MonoBehaviour
    {
        public Action Tick;

        void Start()
        {
            // Keeps the proxy and its tick loop alive across scene loads.
            DontDestroyOnLoad(gameObject);
            StartCoroutine(UpdateRoutine());
        }

        /// <summary>
        /// Seconds between ticks; a new value is used from the next wait.
        /// </summary>
        private int _interval = 5;
        public int Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        IEnumerator UpdateRoutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(_interval);
                
                if (Tick != null)
                {
                    Tick();
                }
            }
        }
    }
}

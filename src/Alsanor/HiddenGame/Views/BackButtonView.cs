using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.HiddenGame.Views
{
    /// <summary>
    /// Stack of handlers for the Android back key (Escape): a press calls only the handler pushed
    /// last. The object that listens for the key is made on the first push and lives across scenes.
    /// </summary>
    public class BackButtonView : MonoBehaviour
    {
        private static readonly List<Action> _handlers = new List<Action>();
        private static BackButtonView _instance;

        public static void PushBackButtonHandler(Action handler)
        {
            if (handler == null)
            {
                return;
            }

            EnsureInstance();
            _handlers.Add(handler);
        }

        /// <summary>
        /// Removes the latest push of this handler wherever it is in the stack; a handler that is not
        /// there is ignored.
        /// </summary>
        public static void PopBackButtonHandler(Action handler)
        {
            var index = _handlers.FindLastIndex(h => h == handler);
            if (index >= 0)
            {
                _handlers.RemoveAt(index);
            }
        }

        private static void EnsureInstance()
        {
            if (_instance == null)
            {
                var go = new GameObject(typeof(BackButtonView).Name);
                DontDestroyOnLoad(go);
                go.AddComponent<BackButtonView>();
            }
        }

        private void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && _handlers.Count > 0)
            {
                // Read before calling, since handlers often pop themselves.
                var handler = _handlers[_handlers.Count - 1];
                handler();
            }
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}

/*
 * Creates the session service and a single persistent GameObject that carries an
 * SbsSessionBehaviour to poll the server. The object stays inactive until Setup registers the
 * callbacks and configures the behaviour.
 */
using System;
using UnityEngine;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Core.Json2Sharp;
using Promises;

namespace Alsanor.Services.Session
{
    public class SbsSession
    {
        public const string GAME_OBJECT_NAME        = "SbsSessionGameObject";

        private static GameObject _gameObject;
        protected SbsSessionService _service;

        public SbsSession (SbsCore core) 
        {
            if (_service == null)
            {
                _service = new SbsSessionService(core);
            }
            // The GameObject is static, so every SbsSession shares one object; it survives scene
            // loads through DontDestroyOnLoad.
            if (_gameObject == null)
            {
                // this sets up the game object which checks the server for updates
                _gameObject = new GameObject(GAME_OBJECT_NAME);
                _gameObject.AddComponent<SbsSessionBehaviour>();
                UnityEngine.Object.DontDestroyOnLoad(_gameObject);
            }
            // Deactivating stops Unity from calling the behaviour's Update until Setup switches it
            // on.
            _gameObject.SetActive(false);
        }

        private static SbsSessionBehaviour sessionBehaviour
        {
            get { return _gameObject == null ? null : _gameObject.GetComponent<SbsSessionBehaviour>(); }
        }

        
        /// <summary>
        /// Order matters: the service rejects null callbacks before the behaviour is armed. Passing
        /// 0, 0 makes the behaviour fall back to its defaults of 2000 ms and 3 failures.
        /// </summary>
        public void Setup(SbsSessionAbortedEvent sessionAbortedCallback,
            SbsSessionNoConnectionEvent sessionNoConnectionCallback)
        {
            _service.Setup(sessionAbortedCallback, sessionNoConnectionCallback);
            sessionBehaviour.Setup(_service,0,0);
            _gameObject.SetActive(true);
        }
    }
}

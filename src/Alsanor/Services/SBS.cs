/*
 * Static entry point that holds one shared SbsCore and hands out the service objects built on it.
 * Init must run first: it records the main thread id and the persistent data path, and creates the
 * core with file storage under that path and a certificate validator. Each service property
 * creates its object on first access, passing it the same core, and caches it in a static field.
 * Later reads return the cached object, so all callers share one instance per service.
 */
using System;
using System.Threading;
using UnityEngine;
using Alsanor.Services.Authentication;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Json2Sharp;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Core.Storage;
using Alsanor.Services.KeyValueStore;
using Alsanor.Services.OpenGraphRelay;
using Alsanor.Services.Order;
using Alsanor.Services.SocialAssociation;
using Alsanor.Services.Utilities;
using Alsanor.Services.ConfigService;
using Alsanor.Services.Payment;
using Alsanor.Services.Core.Network.SSL;
using Alsanor.Services.Facebook;
using Alsanor.Services.Session;

namespace Alsanor.Services
{
    public static class SBS
    {
        /// <summary>
        /// Null until Init runs; most members below dereference it without a check.
        /// </summary>
        private static SbsCore _core;
        private static string _applicationDataPath;
        private static int _mainThreadId;

        private static SbsAuthentication _authentication;
        private static SbsFacebook _facebook;
        private static SbsSession _session;
        private static SbsGameCenterAssociation _gameCenter;
        private static SbsAndroidAssociation _androidAssociation;
        private static SbsPaymentValidation _paymentValidation;
        private static SbsPaymentHistory _paymentHistory;
        private static SbsOpenGraphRelay _openGraphRelay;
        private static SbsKeyValueStore  _keyValueStore;
        private static SbsConfigService _configService;

        /// <summary>
        /// Throws a NullReferenceException if read before Init, because _core is null.
        /// </summary>
        public static SbsCredentials Credentials
        {
            get { return _core.Credentials; }
        }

        /// <summary>
        /// Unlike Credentials, this returns DateTime.MinValue before Init instead of throwing;
        /// LastResponseDeviceTimeUtc below does the same.
        /// </summary>
        public static DateTime LastResponseTimestamp
        {
            get
            {
                return _core != null ? _core.Networking.LastResponseTimestamp : DateTime.MinValue;
            }
        }

        public static DateTime LastResponseDeviceTimeUtc
        {
            get
            {
                return _core != null ? _core.Networking.LastResponseDeviceTimeUtc : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Compares the current thread against the id Init captured, so the answer is only
        /// meaningful after Init has been called on the main thread.
        /// </summary>
        public static bool IsMainthread
        {
            get
            {
                return System.Threading.Thread.CurrentThread.ManagedThreadId == _mainThreadId;
            }
        }

        /// <summary>
        /// Uses Application.persistentDataPath, which Unity only allows on the main thread; that is
        /// also the thread recorded as main. Calling Init again replaces the core, but services
        /// already cached keep the core they were built with.
        /// </summary>
        public static void Init(string sbsGameId)
        {
            _applicationDataPath = Application.persistentDataPath;
            _mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            // The storage is rooted at the persistent data path, so files the core stores survive
            // app restarts.
            _core = new SbsCore(sbsGameId, new SbsBasePathStorage(_applicationDataPath, new SbsFileStorage()),new SbsCertificateValidator());

            _core.UniqueDeviceId = Alsanor.DeviceInfo.DeviceId.uniqueIdentifier;
        }

        public static bool IsInitialized()
        {
            return _core != null;
        }

        /// <summary>
        /// Deletes all cached ETags kept by the core, so later requests are not sent with the old
        /// validators.
        /// </summary>
        public static void ResetEtags()
        {
            _core.ETags.Delete();
        }

        public static void ClearCredentials()
        {
            _core.CredentialsStorage.ClearCredentials();
        }

        /// <summary>
        /// Lazy creation; every service property below follows this pattern with the same _core.
        /// </summary>
        public static SbsAuthentication Authentication
        {
            get
            {
                if (_authentication == null)
                {
                    _authentication = new SbsAuthentication(_core);
                }
                return _authentication;
            }
        }

        public static SbsFacebook Facebook
        {
            get 
            {
                if (_facebook == null)
                {
                    _facebook = new SbsFacebook(_core);
                }
                return _facebook;
            }
        }

        public static SbsSession Session
        {
            get 
            {
                if (_session == null)
                {
                    _session = new SbsSession(_core);
                }
                return _session;
            }
        }

        public static SbsGameCenterAssociation GameCenter
        {
            get
            {
                if (_gameCenter == null)
                {
                    _gameCenter = new SbsGameCenterAssociation(_core);
                }
                return _gameCenter;
            }
        }

        public static SbsAndroidAssociation AndroidAssociation
        {
            get
            {
                if (_androidAssociation == null)
                {
                    _androidAssociation = new SbsAndroidAssociation(_core);
                }
                return _androidAssociation;
            }
        }

        public static SbsPaymentValidation PaymentValidation
        {
            get
            {
                if (_paymentValidation == null)
                {
                    _paymentValidation = CreatePaymentValidation();
                }
                return _paymentValidation;
            }
        }

        public static SbsPaymentHistory PaymentHistory
        {
            get
            {
                if (_paymentHistory == null)
                {
                    _paymentHistory = CreatePaymentHistory();
                }
                return _paymentHistory;
            }
        }

        public static SbsOpenGraphRelay OpenGraphRelay
        {
            get
            {
                if (_openGraphRelay == null)
                {
                    _openGraphRelay = CreateOpenGraphRelay();
                }
                return _openGraphRelay;
            }
        }

        public static SbsKeyValueStore KeyValueStore
        {
            get
            {
                if (_keyValueStore == null)
                {
                    _keyValueStore = CreateKeyValueStore();
                }
                return _keyValueStore;
            }
        }

        /// <summary>
        /// The bundleVersion argument is used only on the first call, when the service is created;
        /// later calls return the cached instance and ignore whatever version is passed.
        /// </summary>
        public static SbsConfigService GetConfigService(string bundleVersion)
        {
            if (_configService == null)
            {
                _configService = CreateConfigService(bundleVersion);
            }
            return _configService;
        }

        private static SbsKeyValueStore CreateKeyValueStore()
        {
            return new SbsKeyValueStore(_core);
        }

		private static SbsConfigService CreateConfigService(string bundleVersion)
        {
            return new SbsConfigService(_core,bundleVersion);
		}

        private static SbsPaymentValidation CreatePaymentValidation()
        {
            return new SbsPaymentValidation(_core);
        }

        private static SbsPaymentHistory CreatePaymentHistory()
        {
            return new SbsPaymentHistory(_core);
        }

        private static SbsOpenGraphRelay CreateOpenGraphRelay()
        {
            return new SbsOpenGraphRelay(_core);
        }
    }
}

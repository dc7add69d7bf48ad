using System;
using UnityEngine;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Core.Json2Sharp;
using Promises;
using Alsanor.Services.Core.Data;
using Alsanor.DeviceInfo;
using Alsanor.Services.KeyValueStore;
using Alsanor.Services.Core.Exceptions;
using SimpleJSON;

namespace Alsanor.Services.Session
{
    /// <summary>
    /// Enforces one device per player session. This device's id is stored in the "_session" bucket,
    /// and a different id there means another device took over.
    /// </summary>
    public class SbsSessionService : ISbsSessionService
    {
        public const int SESSION_CHECK_TIMEOUT              = 2;
        public const string SESSION_DATA_BUCKET             = "_session";
        public const string SESSION_DATA_ID                 = "sessionId";
        /// <summary>
        /// Doubled braces survive string.Format as literal braces, so id abc becomes
        /// {"sessionId":"abc"}.
        /// </summary>
        public const string SESSION_DATA_TEMPLATE           = "{{\"" + SESSION_DATA_ID + "\":\"{0}\"}}";

        protected SbsCore core;
        protected string sessionId;

        protected SbsSessionAbortedEvent sessionAbortedCallback;
        protected SbsSessionNoConnectionEvent sessionNoConnectionCallback;

        public SbsSessionService (SbsCore core)
        {
            this.core = core;
            sessionId = DeviceId.uniqueIdentifier;
        }


        public void Setup(SbsSessionAbortedEvent sessionAborted, 
            SbsSessionNoConnectionEvent sessionNoConnection)
        {
            if (sessionAborted == null)
            {
                throw new Exception("Please provide a SessionAbortedCallback!");
            }
            else if (sessionNoConnection == null)
            {
                throw new Exception("Please provide a SbsSessionNoConnectionEvent!");
            }
            // Combined with +=, so each Setup call adds handlers, and calling it twice makes each
            // fire twice.
            sessionAbortedCallback += sessionAborted;
            sessionNoConnectionCallback += sessionNoConnection;
        }

        public virtual void StopNoConnectionSession()
        {
            // Setup must have run first, or the null delegate throws NullReferenceException.
            sessionNoConnectionCallback();
        }

        public virtual void AbortSession()
        {
            // The etag is cleared before notifying, so the next read reaches the server instead of
            // returning a 304.
            ResetSessionData();
            sessionAbortedCallback();
        }

        public virtual bool CheckSession(bool firstCheck)
        {
            ISbsData sessionData = ReadSessionData();
            return ReadingSessionDataSuccessful(sessionData, firstCheck);
        }

        public virtual Promise<bool> CheckSessionAsync(bool firstCheck)
        {
            return Promise.WithAction(() => 
                {
                    return CheckSession(firstCheck);
                });
        }

        /// <summary>
        /// Outcomes: no data means write our id and return the write result. Empty data means true.
        /// A stored id matching ours means true. A different id on the first check means overwrite
        /// it with ours. A different id later means false, which the behaviour treats as an abort.
        /// </summary>
        private bool ReadingSessionDataSuccessful(ISbsData sessionData, bool firstCheck)
        {
            // no data there, first session, we need to write our id
            if (IsFirstSession(sessionData))
            {
                return UpdateSessionData();
            }
            // same session, everything still working as expected
            if (IsSameSession(sessionData))
            {
                return true;
            }
            // ok, now the session id is different
            // so lets check if _we_ are still the newest session (that could be the case)
            // or if there is a new session to run
            bool newSession = ResolveSubsequentSession(sessionData);

            // if this was not the first check (forex if the game just started) the different 
            // session id means that there is a new session to run and this one needs to be
            // aborted
            if (firstCheck && newSession == false)
            {
                // on first session check we need to update the session id, 
                // because we have checked the old one
                return UpdateSessionData();
            }
            return newSession;
        }

        private bool ResolveSubsequentSession(ISbsData sessionData)
        {
            // Data must be JSON containing sessionId. A parse exception propagates to the caller
            // and counts as a check failure.
            JSONNode json = JSON.Parse(sessionData.Data);
            // the session id has changed (i.e. someone switched the account or the game was restarted)
            // so end this session, because there is a new one
            return IsSessionOK((string)json[SESSION_DATA_ID]);
        }


        private bool IsFirstSession(ISbsData sessionData)
        {
            return sessionData == null;
        }

        private bool IsSameSession(ISbsData sessionData)
        {
            return sessionData.Data == null || sessionData.Data == String.Empty;
        }

        private bool IsSessionOK(string newId)
        {
            return sessionId == newId;
        }

        private void ResetSessionData()
        {
            // Reset the session etag so that it really pings at next try instead of just getting a 304
            if (core != null && core.ETags != null)
            {
                // The key matches the bucket request path, e.g. user 42 gives "/_session/42".
                core.ETags.RemoveEtag(
                    String.Format("/{0}/{1}", SESSION_DATA_BUCKET, core.Credentials.user_id)
                    );
                core.ETags.Save();
            }
        }

        protected virtual ISbsData ReadSessionData()
        {
            return SBS.KeyValueStore.ReadFromBucket(SESSION_DATA_BUCKET, null, SESSION_CHECK_TIMEOUT);
        }

        protected virtual bool UpdateSessionData()
        {
            // Reset the session etag so that it really pings at next try instead of just getting a 304
            ResetSessionData();
            string data = String.Format( /* jsonFormat */ SESSION_DATA_TEMPLATE, sessionId);
            // The conflict resolver always returns local data, so this device's id replaces
            // whatever the server holds.
            return SBS.KeyValueStore.WriteJsonToBucket(
                    SESSION_DATA_BUCKET, 
                    data,
                    1,
                    (ISbsData myData, ISbsData serverData) => {
                        return myData;
                    }
            );
        }
    }
}

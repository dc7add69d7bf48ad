using System.Collections.Generic;
using System.Threading;
using Promises;
using Alsanor.Services.Core;
using Alsanor.Services.Core.Data;
using Alsanor.Services.Core.Exceptions;
using Alsanor.Services.Core.Json2Sharp;
using Alsanor.Services.Core.Network;
using Alsanor.Services.Extensions;

namespace Alsanor.Services.Authentication
{
    /// <summary>
    /// Signs the device in. A device without stored credentials first registers (an unsigned call
    /// that answers a device id, a user id and the password the device signs with from then on);
    /// then a signed login proves the credentials and tells the user the device plays as now.
    /// </summary>
    public class SbsAuthentication
    {
        public const string REGISTER_PATH = "/devices";
        public const string LOGIN_PATH = "/login";
        public const int RETRY_WAIT_MILLISECONDS = 1000;

        private SbsCore _core;
        private readonly object _authenticationLock = new object();

        public SbsAuthentication(SbsCore core)
        {
            Assert.That(core != null, "SbsAuthentication constructor - core cannot be null");
            _core = core;
        }

        /// <summary>
        /// Blocks until signed in (true) or refused (false). Requests that get no answer are tried
        /// up to retryCount times, a second apart, and then the SbsNetworkingRequestFailedException
        /// is thrown. A changed credentials file throws SbsInvalidSignatureException.
        /// </summary>
        public bool Authenticate(int retryCount)
        {
            lock (_authenticationLock)
            {
                LoadStoredCredentials();

                for (int attempt = 1; ; attempt++)
                {
                    try
                    {
                        return RegisterAndLogin();
                    }
                    catch (SbsNetworkingRequestFailedException)
                    {
                        if (attempt >= retryCount)
                        {
                            throw;
                        }
                        Thread.Sleep(RETRY_WAIT_MILLISECONDS);
                    }
                }
            }
        }

        public Promise<bool> AuthenticateAsync(int retryCount)
        {
            return Promise.WithAction<bool>(() => Authenticate(retryCount));
        }

        private void LoadStoredCredentials()
        {
            // The file is read every time, so credentials cleared on disk lead to a new registration.
            SbsCredentials stored = _core.CredentialsStorage.LoadCredentials();
            SbsCredentials credentials = new SbsCredentials(_core.Credentials.sbs_id);
            if (stored != null)
            {
                credentials.device_id = stored.device_id;
                credentials.user_id = stored.user_id;
                credentials.password = stored.password;
                credentials.facebook_id = stored.facebook_id;
            }
            _core.Credentials = credentials;

            try
            {
                _core.ETags.Load();
            }
            catch (SbsInvalidSignatureException)
            {
                // A changed ETag file only costs full answers.
                _core.ETags.Delete();
            }
        }

        private bool RegisterAndLogin()
        {
            if (!_core.AreCredentialsSet() && !Register())
            {
                return false;
            }

            SbsResponse response = Login();
            if (response.StatusCode.In(401, 403))
            {
                // The server does not know these credentials (any more): start over as a new device.
                _core.CredentialsStorage.ClearCredentials();
                _core.Credentials = new SbsCredentials(_core.Credentials.sbs_id);
                if (!Register())
                {
                    return false;
                }
                response = Login();
            }

            if (!response.StatusCode.Is(200))
            {
                return false;
            }

            SbsUserAnswer answer = Json.Deserialize<SbsUserAnswer>(response.BodyString);
            if (answer != null && !string.IsNullOrEmpty(answer.user_id) && answer.user_id != _core.Credentials.user_id)
            {
                _core.UpdateUserId(answer.user_id);
            }
            return true;
        }

        private bool Register()
        {
            SbsRequest request = new SbsRequest {
                Method = HttpMethod.POST,
                Path = REGISTER_PATH,
                UseSignature = false,
                Body = Json.Serialize(new Dictionary<string, object> {
                    {"unique_device_id", _core.UniqueDeviceId ?? string.Empty}
                })
            };
            SbsResponse response = _core.Networking.SendRequest(request);
            if (!response.StatusCode.In(200, 201))
            {
                return false;
            }

            SbsDeviceRegistration registration = Json.Deserialize<SbsDeviceRegistration>(response.BodyString);
            if (registration == null || string.IsNullOrEmpty(registration.device_id) || string.IsNullOrEmpty(registration.password) || string.IsNullOrEmpty(registration.user_id))
            {
                return false;
            }

            _core.Credentials.device_id = registration.device_id;
            _core.Credentials.password = registration.password;
            _core.Credentials.user_id = registration.user_id;
            _core.CredentialsStorage.SaveCredentials(_core.Credentials);
            return true;
        }

        private SbsResponse Login()
        {
            return _core.Networking.SendRequest(new SbsRequest {
                Method = HttpMethod.POST,
                Path = LOGIN_PATH,
                UseSignature = true,
                Body = "{}"
            });
        }
    }
}

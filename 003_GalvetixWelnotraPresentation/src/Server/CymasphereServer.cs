/*
 * Sends the app's HTTP calls to a remote API and turns each reply into an RSG promise. Public
 * methods build a JSON or form body and call ServerGet, ServerPost or ServerDelete. Those wrap a
 * request factory and pass it to SendRequest, which starts a RetryIfUnauthorized coroutine on this
 * persistent singleton. The coroutine attaches the current Token and waits for the reply; on
 * status 500 with a cached login form, it logs in again once and repeats the request.
 * ParseResponseInternal unwraps the server's type/data envelope, and a ResponseMapping turns the
 * data string into the result. Many successful calls then write into local state through DbUtils
 * and Cells, grouping the writes in CellTree transactions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Domain.ServerDTOs;
using Galvetix.Welnotra.Presentation.Setup;
using Galvetix.Welnotra.Utils;
using MathE = Galvetix.Welnotra.Utils.MathE;
using Galvetix.Welnotra.Utils.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using RSG;
using F = Galvetix.Welnotra.FunctionalExtensions.F;
using Cells = Galvetix.Welnotra.App.Cells;


namespace Galvetix.Welnotra.Presentation.Server
{
    /// <summary>
    /// The singleton keeps one component that survives scene loads. Every request coroutine runs on
    /// it, so it has to exist before any public method is called.
    /// </summary>
    public class CymasphereServer : PersistentGameObjectSingleton<CymasphereServer>
    {
        
        /// <summary>
        /// Applied to every request built here, including each retry. A request that runs past it
        /// ends with an error, and ParseResponseInternal turns that into a rejected promise.
        /// </summary>
        [SerializeField] private int timeoutSeconds = 10;
        
        [SerializeField] private bool useLocalServer = false;

        /// <summary>
        /// The local address is used only when running in the editor with useLocalServer ticked;
        /// builds always use the remote host. It is read when each endpoint URL is built, so
        /// changing the flag affects only later calls.
        /// </summary>
        private string ServerURL => Platform.IsEditor && useLocalServer
            ? "http://localhost:2323"
            : "https://cymasphere-api.com";

        /// <summary>
        /// Compared with responseCode in RetryIfUnauthorized. It is the only status that triggers
        /// the cached re-login.
        /// </summary>
        private const long Unauthorized = 500;
        /// <summary>
        /// Only an exact 200 counts as success in ParseResponseInternal. Any other code, including
        /// other 2xx codes, becomes an InvalidStatusCode.
        /// </summary>
        private const long Ok = 200;

        /// <summary>
        /// Sent as the x-access-token header on each request attempt while it is non-null. Login,
        /// LoginInternal and Logout are the only places that change it.
        /// </summary>
        private string Token { get; set; }

        /// <summary>
        /// Filled by Login and kept after it returns, so that LoginInternal can post the same
        /// credentials again when a request gets a 500.
        /// </summary>
        private static WWWForm _cachedLoginData;
        /// <summary>
        /// Set by Login and LoginInternal to reject a second login while one is running. It is
        /// cleared in each chain's Finally, whether the chain succeeds or fails.
        /// </summary>
        private static bool _loggingIn;

        
        /// <summary>
        /// Produced only when UnityWebRequest reports a ConnectionError, so callers can tell a
        /// missing connection apart from a server-side failure.
        /// </summary>
        public class NoNetworkException : Exception
        {
            public NoNetworkException() : base("Network connection is not available")
            {
            }
        }

        /// <summary>
        /// Produced for any reply whose status is not 200. Its message holds the request error text
        /// and the response body.
        /// </summary>
        public class InvalidStatusCode : Exception
        {
            public HttpStatusCode Code { get; }

            public InvalidStatusCode(long code, string message) : base($"Invalid status code: {code}. {message}")
            {
                // The raw long is cast to the enum, so a code the enum does not name is still kept
                // as its numeric value.
                Code = (HttpStatusCode)code;
            }
        }

        public enum CheckoutSessionType
        {
            Monthly,
            Annual,
            Lifetime,
        }

        /// <summary>
        /// Receives the data string from the server envelope, not the whole body. If it throws,
        /// ParseResponse rejects the promise with that exception.
        /// </summary>
        private delegate T ResponseMapping<out T>(string response);


        /// <summary>
        /// Stops every request coroutine still running; their promises then get neither a result
        /// nor a rejection.
        /// </summary>
        private void OnDestroy()
        {
            StopAllCoroutines();
        }


        public IPromise DeleteAccount() => ServerDelete("auth/delete_account");


        /// <summary>
        /// The envelope's data field is itself JSON text, which the mapping reads as a list of
        /// tags.
        /// </summary>
        public IPromise<List<TagDTO>> FetchTags() =>
            ServerGet<List<TagDTO>>("/tags",
                response => Serializer.ReadJson<List<TagDTO>>(response));


        public IPromise<string> GetBillingURL() => ServerGet("customer-portal-url", F.Id);


        public IPromise<Repository> GetDb() =>
            ServerGet<Repository>("user/db",
                response => Serializer.DeserializeServer<Repository>(response));


        public string GetPlansURL() => $"https://cymasphere.com/plans?token={Token}";


        /// <summary>
        /// A null parse result throws inside the mapping, so ParseResponse rejects the promise
        /// instead of resolving it. The remote sync time is compared with the caller's lastSynced
        /// to get the local status.
        /// </summary>
        public IPromise<(SyncStatusDTO, SyncStatus)> GetSyncStats(DateTime? lastSynced) =>
            ServerGet("user/dbstats", (string data) =>
            {
                var statusDto = Serializer.ReadJson<SyncStatusDTO>(data);
                if (statusDto == null)
                {
                    throw new Exception("Unable to parse db sync stats");
                }

                SyncStatus localStatus = CompareSyncStatus(lastSynced, statusDto.dbSyncTime);
                return (statusDto, localStatus);
            });


        public IPromise<List<UniverseUserDTO>> GetUniverseUsers(int page, int perPage, string filter,
            IEnumerable<TagDTO> tags)
        {
            // Only each tag's _id goes into the body, and tags must not be null, because Select
            // runs before the request is made.
            var body = Serializer.WriteJson(new {filter, tags = tags.Select(t => t._id).ToArray(), page, perPage});
            return ServerPost("shared/users", body, response => Serializer.ReadJson<List<UniverseUserDTO>>(response));
        }


        /// <summary>
        /// Builds a display line from the remote sync time and device. The age uses the largest
        /// non-zero unit: 1 day 3 hours gives "1 days ago". A difference under one minute, or a
        /// negative one, keeps "a few seconds ago".
        /// </summary>
        public static string GetUnsyncedChangesText(SyncStatusDTO statusDTO)
        {
            DateTime currentTime = DateTime.UtcNow;
            TimeSpan? diff = currentTime - statusDTO.dbSyncTime;
            string timeSinceLastSynced = "a few seconds ago";
            // If diff has no value, the default "a few seconds ago" text stays.
            if (diff != null)
            {
                if (diff.Value.Days > 0)
                {
                    timeSinceLastSynced = $"{diff.Value.Days} days ago";
                }
                else if (diff.Value.Hours > 0)
                {
                    timeSinceLastSynced = $"{diff.Value.Hours} hours ago";
                }
                else if (diff.Value.Minutes > 0)
                {
                    timeSinceLastSynced = $"{diff.Value.Minutes} minutes ago";
                }
            }

            string deviceLastSynced = "Unknown";
            if (statusDTO.dbSyncDevice != null)
            {
                // Keeps the first two space-separated words of the device name, so "Alpha Beta
                // Gamma" becomes "Alpha Beta".
                deviceLastSynced = string.Join(" ", statusDTO.dbSyncDevice.Split(' ').Take(2));
                if (deviceLastSynced.Length > 30)
                {
                    // Names longer than 30 characters are cut to 28 characters plus "...", so the
                    // result is at most 31 characters long.
                    deviceLastSynced = deviceLastSynced[..28] + "...";
                }
            }

            return $"Last synced from {deviceLastSynced} {timeSinceLastSynced}";
        }

        public IPromise Login(string emailOrUsername, string password)
        {
            // A second call while a login is pending gets a rejected promise and sends nothing.
            if (_loggingIn)
            {
                return Promise.Rejected(new InvalidOperationException("Already logging in"));
            }

            _loggingIn = true;

            string deviceId = DbUtils.DeviceIdentifier();
            
            // The form is stored in the static field instead of a local, so the automatic re-login
            // in RetryIfUnauthorized can post it again later.
            _cachedLoginData = new WWWForm();
            _cachedLoginData.AddField("emailOrUsername", emailOrUsername);
            _cachedLoginData.AddField("password", password);
            _cachedLoginData.AddField("deviceId", deviceId);

            // The stored token is loaded before the post, so RetryIfUnauthorized attaches it as
            // the access header on the login request too.
            Token = DbUtils.AccountData.Token;

            // The server returns the new token as the envelope data. It is stored on the main
            // thread because DbUtils updates local state. The other account fields are copied from
            // the existing encrypted data, and shared data is then refreshed.
            return ServerPost("auth/login", _cachedLoginData, (string token) => token).ThenOnMainThread(token =>
                {
                    Token = token;
                    DbUtils.UpdateEncryptedAccountData(
                        encrypted => new EncryptedAccountData(
                            new AccountData(
                                emailOrUsername,
                                password,
                                encrypted.Data.MinutesLeftOfPro,
                                Token,
                                encrypted.Data.Username,
                                encrypted.Data.Name,
                                encrypted.Data.TutorialsCompleted.ToList())));
                })
                .Then(UpdateSharedData)
                .Finally(() => _loggingIn = false);
        }

        public IPromise Logout()
        {
            // The local token is cleared only after the server accepts the logout. The stored
            // account data then has its token invalidated.
            return ServerPost("auth/logout", "")
                .ThenOnMainThread(() =>
                {
                    Token = null;

                    DbUtils.UpdateEncryptedAccountData(encrypted => new EncryptedAccountData(encrypted.Data.InvalidateToken()));
                });
        }


        /// <summary>
        /// The receipt string is posted as the raw request body.
        /// </summary>
        public IPromise PostIAPReceipt(string iapReceipt) => ServerPost("iap", iapReceipt);


        public IPromise PostNewName(string newName)
        {
            var body = Serializer.WriteJson(new {newName});
            return ServerPost("user/name", body);
        }


        public IPromise PostSocials(string socials)
        {
            var body = Serializer.WriteJson(new {socials});
            return ServerPost("user/socials", body);
        }


        public IPromise PostUserDescription(string description)
        {
            var body = Serializer.WriteJson(new {description});
            return ServerPost("user/description", body);
        }


        /// <summary>
        /// This overload also sends the subscribed flag; the overload below sends only the entry id
        /// and the vibe value.
        /// </summary>
        public IPromise<VibeDTO> PostVibe(ShareDTO shareDTO, Vibe vibe, bool subscribed)
        {
            var body = Serializer.WriteJson(new
            {
                entryId = shareDTO._id,
                vibe = (int)vibe,
                subscribed
            });
            return ServerPost("vibes", body, response => Serializer.ReadJson<VibeDTO>(response));
        }

        public IPromise<VibeDTO> PostVibe(ShareDTO shareDTO, Vibe vibe)
        {
            var body = Serializer.WriteJson(new
            {
                entryId = shareDTO._id,
                vibe = (int) vibe
            });
            return ServerPost("vibes", body, response => Serializer.ReadJson<VibeDTO>(response));
        }

        public IPromise PushToRemote(Repository rep)
        {
            // The repository is serialized to a string first and then embedded as a string field
            // of the JSON body. The device name and lastSynced are sent alongside it.
            string serialized = Serializer.SerializeServer(rep);
            DateTime? lastSynced = rep.LastSynced;
            string deviceName = DbUtils.DeviceName();
            
            string body = Serializer.WriteJson(new {db = serialized, lastSynced, device = deviceName});
            return ServerPost("user/db", body);
        }


        public IPromise Register(string email, string username, string password, bool newsletter)
        {
            var body = Serializer.WriteJson(new {email, username, password, newsletter});
            return ServerPost("auth/register", body);
        }


        public IPromise ReportError(string condition, string stacktrace, LogType type, string allLogMessages)
        {
            string body = Serializer.WriteJson(new LogData(type, condition, stacktrace, allLogMessages));
            // Catch logs the failure and handles it, so the returned promise settles without
            // passing the error on to the caller.
            return ServerPost("/logs", body)
                .Then(() => Debug.LogWarning("Error log sent to server"))
                .Catch(e => Debug.LogWarning($"Error sending log to server: {e}"));
        }


        public IPromise ResendVerificationEmail(string emailOrUsername)
        {
            var body = Serializer.WriteJson(new {emailOrUsername});
            return ServerPost("email/sendverification", body);
        }


        public IPromise SendResetPasswordEmail(string email)
        {
            var body = Serializer.WriteJson(new {email});
            return ServerPost("email/sendresetpassword", body);
        }


        public IPromise ShareItem(string title, string description, List<string> tags, bool @public, int dataType,
            ISerializable itemData)
        {
            string data = Serializer.SerializeServer(itemData);
            var body = Serializer.WriteJson(new
            {
                title,
                description,
                tags,
                @public,
                dataType,
                data
            });

            // After the share is accepted, the uploaded list is fetched again so local state
            // includes the new item.
            return ServerPost("shared", body)
                .Then(UpdateUploaded);
        }


        public IPromise CreateCheckoutSession(CheckoutSessionType type)
        {
            // The default arm sends "monthly" for any value outside the three named members.
            string typeStr = type switch
            {
                CheckoutSessionType.Monthly => "monthly",
                CheckoutSessionType.Annual => "annual",
                CheckoutSessionType.Lifetime => "lifetime",
                _ => "monthly"
            };

            var body = Serializer.WriteJson(new
            {
                type = typeStr
            });

            // The envelope data is passed through unchanged and opened with Application.OpenURL on
            // the main thread. Failures are only logged, so callers do not see them as rejections.
            var url = ServerPost("v3/create-checkout-session", body, F.Id);

            return url.ThenOnMainThread(Application.OpenURL)
                .Catch(Debug.LogWarning);
        }


        public IPromise StartTrial()
        {
            // After the trial starts on the server, the status is fetched again so the local trial
            // state follows it.
            return ServerPost("user/activate_trial", "")
                .Then(UpdateProStatus);
        }

        public IPromise Unsubscribe(IShareableEntry shareableEntry)
        {
            var body = Serializer.WriteJson(new
            {
                entryId = shareableEntry.RemoteId,
                subscribed = false
            });
            // Posts the same vibes endpoint with subscribed set to false and no vibe value. The
            // subscription list is then reloaded.
            return ServerPost("vibes", body)
                .Then(UpdateSubscriptions);
        }


        public IPromise UpdateCurrentUniverseUser()
        {
            // Shared data is refreshed first; the current user's shared items are then fetched and
            // written into the selected-user cell.
            return UpdateSharedData().Then(() => ServerGet<UserSharedItemsDTO>("shared/currentuser", response => Serializer.ReadJson<UserSharedItemsDTO>(response)))
                .Then(Cells.PDb.Cells.UniverseSelectedUserSharedItems.Update);
        }

        /// <summary>
        /// Fetches the subscription status and applies it inside one CellTree transaction, so both
        /// the trial status and the Pro time change together.
        /// </summary>
        public IPromise UpdateProStatus() =>
            ServerGet<SubscriptionDTO>("auth/status", response => Serializer.ReadJson<SubscriptionDTO>(response))
                .Then((SubscriptionDTO status) =>
                {
                    Debug.Log(status);

                    App.Services.Get<StateManagement.CellStructure.CellTree>().Transact(() =>
                    {
                        // An active subscription sets the trial status to Expired whatever the
                        // server says about the trial.
                        if (status.subscriptionStatus == "active")
                        {
                            Cells.Db.Cells.TrialStatus.UpdateTransaction(Cells.TrialStatus.Expired);
                        }
                        else
                        {
                            // Only "not-started" and "active" map to their own members; any other
                            // string, including null, gives Expired.
                            Cells.Db.Cells.TrialStatus.UpdateTransaction(status.trialStatus switch
                            {
                                "not-started" => Cells.TrialStatus.NotStarted,
                                "active" => Cells.TrialStatus.Active,
                                _ => Cells.TrialStatus.Expired
                            });
                        }

                        // The remaining Pro time is updated only when the server sends an end
                        // date; otherwise the stored value is kept.
                        if (status.subscriptionEnd.HasValue)
                        {
                            DbUtils.UpdateEncryptedAccountDataTransaction(encrypted =>
                                encrypted.SetMinutesLeftOfPro(status.subscriptionEnd.Value)
                            );
                        }
                    });
                });

        public IPromise UpdateSharedData()
        {
            // Runs the two refreshes one after another, so the uploaded list is fetched only after
            // subscriptions succeed.
            return UpdateSubscriptions()
                .Then(UpdateUploaded);
        }

        public IPromise UpdateSharedItem(ShareDTO shareDTO)
        {
            var body = Serializer.WriteJson(shareDTO);
            // The whole DTO is sent as the body, and its _id also forms part of the path.
            return ServerPost($"shared/update/{shareDTO._id}", body);
        }


        public IPromise UpdateSubscriptions() =>
            ServerGet("shared/subscribed",
                    response => Serializer.ReadJson<List<ShareDTO>>(response))
                .ThenOnMainThread(data =>
                {
                    // The list is cleared and refilled, so the local subscriptions match the
                    // server's list exactly. Entries whose ShareableEntry is null are left out.
                    DbUtils.UpdatePDb(
                        rep =>
                        {
                            rep.Subscriptions.Clear();
                            rep.Subscriptions.AddRange(from d in data where d.ShareableEntry != null select d.ShareableEntry);
                        }, false);
                });


        public IPromise UpdateTutorialsCompleted(IEnumerable<int> tutorials)
        {
            var body = Serializer.WriteJson(new {tutorials = tutorials.ToArray()});
            // After the post, the user record is reloaded so the stored tutorials match the
            // server's list.
            return ServerPost("user/tutorials", body)
                .Then(UpdateUser);
        }


        public IPromise UpdateUniverseUser(string userId = null)
        {
            // Without an explicit id, the user currently shown in the selected-user cell is used;
            // if neither exists, the call is rejected without any request.
            var id = userId ?? Cells.PDb.Cells.UniverseSelectedUserSharedItems.Value?.user._id;
            if (id is null)
            {
                return Promise.Rejected(new Exception("No user id was specified"));
            }

            return UpdateSharedData().Then(() =>
                    ServerGet<UserSharedItemsDTO>($"shared/user/{id}",
                        response => Serializer.ReadJson<UserSharedItemsDTO>(response)))
                .Then(Cells.PDb.Cells.UniverseSelectedUserSharedItems.Update);
        }


        public IPromise UpdateUploaded()
        {
            return ServerGet("shared/uploaded",
                    response => Serializer.ReadJson<List<ShareDTO>>(response))
                .ThenOnMainThread(data =>
                {
                    // Both repositories are changed in one transaction. The uploaded list is
                    // replaced, and each uploaded item's ShareableId is removed from the other
                    // repository through RemoveSharedItem.
                    App.Services.Get<StateManagement.CellStructure.CellTree>().Transact(() =>
                    {
                        var uploads = (from d in data where d.ShareableEntry != null select d.ShareableEntry).ToList();
                        DbUtils.UpdatePDbTransaction(rep =>
                        {
                            rep.Uploaded.Clear();
                            rep.Uploaded.AddRange(uploads);
                        });
                        DbUtils.UpdateDbTransaction(rep =>
                        {
                            foreach (var u in uploads)
                            {
                                rep.RemoveSharedItem(u.ShareableId);
                            }
                        });
                    });
                });
        }


        public IPromise UpdateUser()
        {
            // A null tutorials list from the server is stored as an empty list.
            return ServerGet("user",  user => Serializer.ReadJson<LoginUserDTO>(user))
                .Then((LoginUserDTO data) =>
                {
                    DbUtils.UpdateEncryptedAccountData(e =>
                        e.SetNameAndTutorials(data.username, data.name, data.tutorials ?? new List<int>()));
                });
        }


        /// <summary>
        /// Milliseconds are trimmed first, so 10:00:00.700 and 10:00:00.200 compare as Same. A
        /// missing remote time gives LocalAhead, even when the local time is missing too. A missing
        /// local time with a remote time gives LocalBehind, because the lifted comparison l &gt; r
        /// is false when l is null.
        /// </summary>
        private static SyncStatus CompareSyncStatus(DateTime? local, DateTime? remote)
        {
            var l = local != null ? MathE.Formatting.TrimMilliseconds(local.Value) : (DateTime?)null;
            var r = remote != null ? MathE.Formatting.TrimMilliseconds(remote.Value) : (DateTime?)null;
            if (r == null || l > r)
            {
                return SyncStatus.LocalAhead;
            }

            if (l == null || l < r)
            {
                return SyncStatus.LocalBehind;
            }

            return SyncStatus.Same;
        }


        /// <summary>
        /// Repeats the login with the cached form on behalf of RetryIfUnauthorized. Unlike Login,
        /// it stores the token without going through the main-thread callback, reloads the user as
        /// well as the shared data, and on any failure logs the error and clears Token.
        /// </summary>
        private IPromise LoginInternal()
        {
            if (_loggingIn)
            {
                return Promise.Rejected(new InvalidOperationException("Already logging in"));
            }

            _loggingIn = true;

            if (_cachedLoginData is null)
            {
                return Promise.Rejected(new NullReferenceException("Cached login data is null"));
            }

            Debug.Log("Logging in with cached credentials");

            return ServerPost("auth/login", _cachedLoginData, (string token) => token)
                .Then(token =>
                {
                    Token = token;
                })
                .Then(UpdateUser)
                .Then(UpdateSharedData)
                .Catch(
                    err =>
                    {
                        Debug.LogWarning(err);
                        Token = null;
                    }
                )
                .Finally(() => _loggingIn = false);
        }


        /// <summary>
        /// The JSON is sent as a raw UTF-8 body with a JSON content type. A buffered download
        /// handler is attached so ParseResponseInternal can read the reply text.
        /// </summary>
        private UnityWebRequest MakePostRequestJson(string url, string json)
        {
            var req = new UnityWebRequest(url, "POST");
            req.SetRequestHeader("Content-Type", "application/json");
            req.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
            req.downloadHandler = new DownloadHandlerBuffer();
            req.timeout = timeoutSeconds;
            return req;
        }


        private void ParseResponse<T>(UnityWebRequest req, IPendingPromise<T> promise, ResponseMapping<T> mapping)
        {
            // Transport, status and envelope errors reject the promise before the mapping runs.
            var (ex, data) = ParseResponseInternal(req);
            if (ex is not null)
            {
                promise.Reject(ex);
                return;
            }

            try
            {
                T result = mapping(data);
                promise.Resolve(result);
            }
            catch (Exception mappingException)
            {
                promise.Reject(mappingException);
            }
        }

        /// <summary>
        /// The checks run in order: connection error, non-200 status, unparsable envelope, then an
        /// envelope of type "error". Any exception thrown while reading is caught and returned, so
        /// the caller always gets a tuple instead of an exception.
        /// </summary>
        private (Exception, string) ParseResponseInternal(UnityWebRequest req)
        {
            try
            {
                if (req.result == UnityWebRequest.Result.ConnectionError)
                {
                    return (new NoNetworkException(), string.Empty);
                }

                var code = req.responseCode;
                var text = req.downloadHandler?.text ?? string.Empty;
                var err = req.error;

                if (code != Ok)
                {
                    var message = $"{err} | {text}";
                    return (new InvalidStatusCode(code, message), string.Empty);
                }

                var response = Serializer.ReadJson<ServerResponseDTO>(text);

                if (response is null)
                {
                    return (new Exception("Unable to parse server data"), string.Empty);
                }

                if (response.type == "error")
                {
                    // The server's data text becomes the exception message. A fixed text is used
                    // when data is null.
                    return (new Exception(response.data ?? "Unknown server error occured"), string.Empty);
                }

                // On success a null data field becomes an empty string, so mappings never receive
                // null.
                return (null, response.data ?? string.Empty);
            }
            catch (Exception ex)
            {
                return (ex, string.Empty);
            }
        }


        /// <summary>
        /// Takes a factory instead of a request, because a sent UnityWebRequest cannot be sent
        /// again. Each attempt builds a fresh request and attaches the token current at that
        /// moment.
        /// </summary>
        private IEnumerator RetryIfUnauthorized(Func<UnityWebRequest> factory, Action<UnityWebRequest> result,
            bool secondAttempt = false)
        {
            var req = factory();

            if (Token is not null)
            {
                req.SetRequestHeader("x-access-token", Token);
            }
            
            yield return WaitForCompletion(req);

            // Unauthorized is 500 here. UnityWebRequest usually reports a 500 reply as ProtocolError,
            // so the code is checked whatever the result is.
            if (req.responseCode == Unauthorized && !secondAttempt &&
                _cachedLoginData is not null)
            {
                // The failed request is disposed here because the result callback will not see it.
                req.Dispose();
                
                var waiting = true;
                // The re-login result is logged only; the retry happens whether it succeeded or
                // not. WaitWhile checks each frame until the login chain settles.
                LoginInternal()
                    .Catch(Debug.LogWarning)
                    .Finally(() => waiting = false);

                yield return new WaitWhile(() => waiting);

                // The second attempt is marked so a second 500 is handed to the result callback
                // instead of starting another login.
                yield return RetryIfUnauthorized(factory, result, true);
            }
            else
            {
                result(req);
            }
        }

        private IPromise<T> SendRequest<T>(Func<UnityWebRequest> factory, ResponseMapping<T> mapping)
        {
            // The promise is returned at once and settled later by the coroutine after the reply
            // is parsed. The request is disposed after parsing, so the mapping has to read
            // everything it needs during the call.
            var promise = new Promise<T>();
            StartCoroutine(RetryIfUnauthorized(factory, req =>
            {
                ParseResponse(req, promise, mapping);
                req?.Dispose();
            }));
            return promise;
        }

        private IPromise SendRequest(Func<UnityWebRequest> factory)
        {
            var promise = new Promise();
            StartCoroutine(RetryIfUnauthorized(factory, req =>
            {
                // Only the error part of the parse matters here; any data in the reply is dropped.
                var (ex, _) = ParseResponseInternal(req);
                if (ex is not null)
                {
                    promise.Reject(ex);
                }
                else
                {
                    promise.Resolve();
                }
                req?.Dispose();
            }));
            return promise;
        }

        private IPromise ServerDelete(string endpoint)
        {
            var url = $"{ServerURL}/{endpoint}";
            // The raw upload handler is created with null, so the request carries no body. The
            // buffer handler is kept so an error reply can still be read.
            return SendRequest(() => new UnityWebRequest(url, "DELETE", new DownloadHandlerBuffer(), new UploadHandlerRaw(null))
            {
                timeout = timeoutSeconds
            });
        }

        private IPromise<T> ServerGet<T>(string endpoint, ResponseMapping<T> mapping)
        {
            var url = $"{ServerURL}/{endpoint}";
            return SendRequest(() =>
            {
                var req = UnityWebRequest.Get(url);
                req.timeout = timeoutSeconds;
                return req;
            }, mapping);
        }

        private IPromise ServerGet(string endpoint)
        {
            var url = $"{ServerURL}/{endpoint}";
            return SendRequest(() =>
            {
                var req = UnityWebRequest.Get(url);
                req.timeout = timeoutSeconds;
                return req;
            });
        }

        /// <summary>
        /// Form overloads send form-encoded fields through UnityWebRequest.Post; the login calls
        /// are the ones here that use them.
        /// </summary>
        private IPromise<T> ServerPost<T>(string endpoint, WWWForm form, ResponseMapping<T> mapping)
        {
            var url = $"{ServerURL}/{endpoint}";
            return SendRequest(() =>
            {
                var req = UnityWebRequest.Post(url, form);
                req.timeout = timeoutSeconds;
                return req;
            }, mapping);
        }

        private IPromise<T> ServerPost<T>(string endpoint, string json, ResponseMapping<T> mapping)
        {
            string url = $"{ServerURL}/{endpoint}";
            // The URL and JSON are captured once, so a retry sends the same body.
            return SendRequest(() => MakePostRequestJson(url, json), mapping);
        }

        private IPromise ServerPost(string endpoint, WWWForm form)
        {
            var url = $"{ServerURL}/{endpoint}";
            return SendRequest(() =>
            {
                var req = UnityWebRequest.Post(url, form);
                req.timeout = timeoutSeconds;
                return req;
            });
        }

        /// <summary>
        /// An empty string still goes through MakePostRequestJson, producing a JSON-typed request
        /// with an empty body.
        /// </summary>
        private IPromise ServerPost(string endpoint, string json)
        {
            var url = $"{ServerURL}/{endpoint}";
            return SendRequest(() => MakePostRequestJson(url, json));
        }

        /// <summary>
        /// Wraps SendWebRequest in an enumerator so RetryIfUnauthorized can yield on it and resume
        /// when the request is done.
        /// </summary>
        private IEnumerator WaitForCompletion(UnityWebRequest request)
        {
            yield return request.SendWebRequest();
        }

        /// <summary>
        /// Result of CompareSyncStatus, showing whether the local copy is newer than, older than,
        /// or the same as the server's.
        /// </summary>
        public enum SyncStatus
        {
            Same,
            LocalAhead,
            LocalBehind
        }
    }
}

/*
 * Manages the sync indicator and sync button for the pro repository. A status image pulses in
 * alpha and eases toward green when `IsSynced` is true, red otherwise. `Update` polls the server
 * through `HandleOffline` every 60 s, and that call also sets which of the offline, sync-area and
 * button objects are visible. Clicking re-checks connectivity and then runs `SyncDb`. When local
 * and remote differ, `SyncDb` asks through a modal whether to push local data or pull remote data.
 * Cell subscriptions mark the indicator unsynced on repository changes, and
 * `_proChangedWhileSyncing` stops a sync from reporting synced if the repository changed during
 * it.
 */
using Galvetix.Welnotra.App;
using static Galvetix.Welnotra.App.Cells.Db;
using Galvetix.Welnotra.App.Logging;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.ServerDTOs;
using Galvetix.Welnotra.StateManagement.CellStructure.Abstract;
using Galvetix.Welnotra.Utils.Assertions;
using Michsky.UI.ModernUIPack;
using Galvetix.Welnotra.Utils.Serialization;
using RSG;
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

namespace Galvetix.Welnotra.Presentation.Server
{
    public class ManualDbSync : MonoBehaviour
    {
        [SerializeField] private GameObject syncArea = null;
        [SerializeField] private GameObject syncButtonObject = null;
        [SerializeField] private GameObject offlineObject = null;
        [SerializeField] private Button button = null;
        [SerializeField] private Image status = null;
        [SerializeField] private GameObject loading = null;
        [SerializeField] private ModalWindowManager unsyncedChanges = null;
        [SerializeField] private TMP_Text unsyncedChangesText = null;

        /// <summary>
        /// Alpha change per second for the pulse; `min` and `max` below bound the pulse's alpha.
        /// </summary>
        [Range(0.1f, 2f)] [SerializeField] private float animSpeed = 0.5f;
        [Range(0f, 1f)] [SerializeField] private float min = 0.1f;
        [Range(0f, 1f)] [SerializeField] private float max = 1f;

        private float _direction = 1;
        /// <summary>
        /// Starts negative so the first `Update` runs a server check immediately; each later check
        /// resets the timer to 60 s.
        /// </summary>
        private float _offlineCheckTimer = -1f;

        /// <summary>
        /// Set when the repository changes during a sync, so that finishing the sync cannot mark it
        /// synced.
        /// </summary>
        private bool _proChangedWhileSyncing = false;
        private CymasphereServer _server = null;

        private bool _syncing;

        public bool IsSynced { get; set; } = true;

        /// <summary>
        /// The setter keeps the controls consistent: while syncing, the button is disabled and the
        /// spinner replaces the status image.
        /// </summary>
        private bool Syncing
        {
            get => _syncing;
            set
            {
                _syncing = value;
                button.interactable = !_syncing;
                status.gameObject.SetActive(!_syncing);
                loading.gameObject.SetActive(_syncing);
            }
        }

        private System.Collections.IEnumerator Start()
        {
            button.ShouldNotBeNull();
            status.ShouldNotBeNull();
            loading.ShouldNotBeNull();

            _server = PersistentGameObjectSingleton<CymasphereServer>.Instance.ShouldNotBeNull();
            _server.ShouldNotBeNull();
            Syncing = false;
            // Subscriptions and the click listener are attached only after this one-second wait.
            yield return new WaitForSeconds(1f);

            Cells.Pro.Subscribe(OnProChanged, true);
            Cells.ProRepository.Subscribe(OnProDbChanged, false);

            button.onClick.AddListener(OnSyncClicked);

            if (Cells.Pro.Value)
            {
                // An extra connectivity check for pro users; a rejection is only logged.
                HandleOffline().Catch(UnityEngine.Debug.LogWarning);
            }
        }

        private void Update()
        {
            Color c = status.color;
            // Alpha moves by `animSpeed` × `deltaTime` in the current direction, and crossing
            // `min` or `max` flips the direction. With the defaults, going from 0.1 to 1 takes
            // about 1.8 s.
            float a = c.a + animSpeed * Time.deltaTime * _direction;
            Color color = IsSynced ? Color.green : Color.red;

            if (a < min)
                _direction = 1;
            else if (a > max)
                _direction = -1;
            // The colour eases toward green or red at 2 × `deltaTime` per frame while alpha is set
            // separately, so a change of hue does not disturb the pulse.
            status.color =
                Color.Lerp(c, color, Time.deltaTime * 2).SetA(a);

            _offlineCheckTimer -= Time.deltaTime;
            // Skipped while a sync is running. The timer is reset only when a check actually
            // starts, so a blocked check retries on the next frame.
            if (_offlineCheckTimer < 0f && !Syncing)
            {
                _offlineCheckTimer = 60f;
                HandleOffline();
            }
        }

        private void OnDestroy()
        {
            Cells.Pro.Unsubscribe(OnProChanged);
            Cells.ProRepository.Unsubscribe(OnProDbChanged);
        }

        /// <summary>
        /// Starts a sync only if the connectivity check resolves true.
        /// </summary>
        public void OnSyncClicked()
        {
            HandleOffline().Then(online => { if (online) StartSync(); });
        }

        /// <summary>
        /// Ignored for non-pro users or while already syncing. `IsSynced` is set true up front, and
        /// `SyncDb` sets it false if the user declines or an error occurs.
        /// </summary>
        public void StartSync()
        {
            if (Cells.Pro.Value && !Syncing)
            {
                IsSynced = true;
                Syncing = true;
                SyncDb();
            }
        }

        /// <summary>
        /// An unsupported-version error gets an update prompt; any other error logs its own
        /// message. Both paths mark the state unsynced.
        /// </summary>
        private void HandleError(Exception e)
        {
            IsSynced = false;
            if (e is UnsupportedVersionException)
                PersistentGameObjectSingleton<CLogger>.Instance.LogWarning(
                    "Please update to the latest version of Cymasphere to sync.");
            else
                PersistentGameObjectSingleton<CLogger>.Instance.LogWarning(e.Message);
        }

        /// <summary>
        /// The returned promise resolves true when `GetSyncStats` succeeds and false on any error;
        /// it never rejects. `Syncing` is true during the request, which disables the button and
        /// stops `Update` starting another check. `IsSynced` becomes true only when the status is
        /// Same. Visibility is then set on the main thread.
        /// </summary>
        private IPromise<bool> HandleOffline()
        {
            Promise<bool> p = new Promise<bool>();
            offlineObject.SetActive(false);
            syncButtonObject.SetActive(true);
            Syncing = true;

            var online = false;
            _server.GetSyncStats(DbUtils.ProRepository.LastSynced)
                .Then(syncStatus =>
                {
                    Syncing = false;
                    online = true;
                    IsSynced = syncStatus.Item2 == CymasphereServer.SyncStatus.Same;

                    p.Resolve(true);
                })
                .Catch(err =>
                {
                    Syncing = false;
                    Debug.LogWarning(err);
                    IsSynced = false;

                    p.Resolve(false);
                })
                .FinallyOnMainThread(() =>
                {
                    // `online` is set only by the success handler, so any error leads to the
                    // offline layout.
                    if (!online)
                    {
                        Debug.LogWarning("Offline!");
                        offlineObject.SetActive(true);
                        syncArea.SetActive(true);
                        syncButtonObject.SetActive(false);
                        return;
                    }

                    offlineObject.SetActive(false);
                    bool isPro = Cells.Pro.Value;

                    if (!isPro)
                    {
                        syncArea.SetActive(false);
                        syncButtonObject.SetActive(false);
                        return;
                    }

                    syncArea.SetActive(true);
                    syncButtonObject.SetActive(true);
                });

            return p;
        }

        private void OnProChanged()
        {
            bool isPro = Cells.Pro.Value;
            syncArea.SetActive(isPro);
            syncButtonObject.SetActive(isPro);
        }

        /// <summary>
        /// Any repository change turns the indicator red, and a change that arrives mid-sync is
        /// also recorded.
        /// </summary>
        private void OnProDbChanged()
        {
            IsSynced = false;
            if (Syncing) _proChangedWhileSyncing = true;
        }


        /// <summary>
        /// Fetches stats using the snapshot's `LastSynced`. If the status differs, it shows the
        /// unsynced-changes modal and waits for a choice: Confirm pushes local data, Optional
        /// fetches the remote database, and anything else leaves the state unsynced. If the status
        /// is Same, it just marks synced unless the repository changed mid-sync. Errors go to
        /// `HandleError`, and `Finally` resets the flags and refreshes pro status.
        /// </summary>
        private IPromise SyncDb()
        {
            Domain.Repository.Models.Repository
                rep = new Domain.Repository.Models.Repository(DbUtils.ProRepository);
            SyncStatusDTO stats = null;
            CymasphereServer.SyncStatus
                syncStatus = CymasphereServer.SyncStatus.Same;
            Domain.Repository.Models.Repository
                remoteDb = null;
            // Defaults to Cancel, so code paths that never show the modal still see Cancel rather
            // than a pull choice.
            WindowInputResult
                shouldReplaceRemote = WindowInputResult.Cancel;

            return _server.GetSyncStats(rep.LastSynced)
                .Then(result =>
                {
                    stats = result.Item1;
                    syncStatus = result.Item2;
                })
                .ThenOnMainThread(() =>
                {
                    if (syncStatus != CymasphereServer.SyncStatus.Same)
                    {
                        unsyncedChangesText.text =
                            CymasphereServer.GetUnsyncedChangesText(stats);
                        // The modal's result is captured in `shouldReplaceRemote` for the next
                        // step.
                        return PresentationUtils.WaitForInput(unsyncedChanges)
                            .Then(result => { shouldReplaceRemote = result; });
                    }

                    return Promise.Resolved();
                })
                .Then(() =>
                {
                    if (syncStatus != CymasphereServer.SyncStatus.Same)
                        switch (shouldReplaceRemote)
                        {
                            case WindowInputResult.Confirm:
                                return _server.PushToRemote(rep)
                                    .Then(() => IsSynced = !_proChangedWhileSyncing);
                            case WindowInputResult.Optional:
                                return _server.GetDb()
                                    .Then(db => { remoteDb = db; });
                            default:
                                IsSynced = false;
                                break;
                        }
                    else
                        IsSynced = !_proChangedWhileSyncing;

                    return Promise.Resolved();
                })
                .Then(() =>
                {
                    // Runs only after a pull choice that returned a database. The local repository
                    // is replaced, shared data is updated, and the result is pushed back to the
                    // server.
                    if (shouldReplaceRemote == WindowInputResult.Optional &&
                        remoteDb != null)
                    {
                        Debug.LogWarning("Replacing local");
                        DbUtils.SetProDb(remoteDb);
                        IsSynced = true;

                        return _server.UpdateSharedData()
                            .Then(() =>
                                _server.PushToRemote(
                                    new Domain.Repository.Models.Repository(Cells
                                        .Repository.Value)));
                    }

                    return Promise.Resolved();
                })
                .Catch(HandleError)
                .Finally(() =>
                {
                    // Runs after success or a handled error. It re-enables the controls and clears
                    // the mid-sync flag so the next sync starts clean.
                    Syncing = false;
                    _proChangedWhileSyncing = false;
                    _server.UpdateProStatus();
                });
        }
    }
}

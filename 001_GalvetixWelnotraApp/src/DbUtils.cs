/*
 * Static access to the app's databases and the cells that mirror them. Tutorial mode decides which
 * repository and presentation repository count as active. Update methods mutate the active
 * repository in place, push a fresh copy into the matching cell, either directly or inside a
 * transaction, and have main-thread variants for calls from other threads. The IDb properties must
 * be assigned before any accessor that reads them.
 */
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App.Events;
using Galvetix.Welnotra.App.Stores.Audio;
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Juce4Unity;
using Galvetix.Welnotra.StateManagement.CellStructure;
using MoreLinq;
using System;
using UnityEngine;

namespace Galvetix.Welnotra.App
{
    public static class DbUtils
    {
        /// <summary>
        /// Resolved from Services on every access.
        /// </summary>
        public static AudioStore Audio => Services.Get<AudioStore>();

        public static IDb<EncryptedAccountData> AccountDb { get; set; }
        public static IDb<PresentationRepository> PDb { get; set; } // Default repository for regular pro users
        public static IDb<Repository> ProDb { get; set; }
        public static IDb<Repository> TutorialDb { get; set; }
        public static IDb<PresentationRepository> TutorialPDb { get; set; }
        /// <summary>
        /// Picks the tutorial or pro repository cell from the current tutorial mode.
        /// </summary>
        private static CellSink<Repository> ActiveDbCell => Cells.Db.Cells.TutorialMode.Value
            ? Cells.Db.Cells.TutorialRepository
            : Cells.Db.Cells.ProRepository;
        private static CellSink<PresentationRepository> ActivePDbCell => Cells.Db.Cells.TutorialMode.Value
            ? Cells.PDb.Cells.TutorialRepository
            : Cells.PDb.Cells.RegularRepository;

        public static AccountData AccountData => AccountDb.Repository.Value.Data;

        /// <summary>
        /// Tutorial mode reads TutorialPDb; otherwise the regular PDb.
        /// </summary>
        public static PresentationRepository PresentationRepository =>
            Cells.Db.Cells.TutorialMode.Value ? TutorialPDb.Repository.Value : PDb.Repository.Value;

        public static IDb<Repository> ActiveDb => Cells.Db.Cells.TutorialMode.Value ? TutorialDb : ProDb;

        public static Repository ActiveRepository => ActiveDb.Repository.Value;

        public static Repository ProRepository => ProDb.Repository.Value;

        /// <summary>
        /// Copies twice so the database and the cell never hold the same object.
        /// </summary>
        public static void SetProDb(Repository repository)
        {
            var repo = new Repository(repository);

            ProDb.Repository.Value = repo;
            Cells.Db.SetProRepository(new Repository(repo));
        }

        public static PresentationRepository DefaultTutorialPdb()
        {
            return new PresentationRepository(PDb.Repository.Value)
            {
                ShowDashboard = true,
                ShowSidebar = true
            };
        }

        /// <summary>
        /// The update runs against the live repository, then a copy is compared with the cell
        /// value. If they are equal nothing is synced or published; otherwise the repository syncs
        /// and its new LastSynced is copied onto the snapshot, which was taken before the sync.
        /// </summary>
        public static void UpdateDb(Action<Repository> update, bool transaction = false)
        {
            update(ActiveRepository);

            var repo = new Repository(ActiveRepository);

            if (repo.Equals(ActiveDbCell.Value))
            {
                return;
            }

            ActiveRepository.SyncNow();
            repo.LastSynced = ActiveRepository.LastSynced;

            if (transaction)
            {
                ActiveDbCell.UpdateTransaction(repo);
            }
            else
            {
                ActiveDbCell.Update(repo);
            }
        }

        public static void UpdateDbMainThread(Action<Repository> update, bool transaction = false)
        {
            ThreadManager.RunOnMainThread(() => { UpdateDb(update, transaction); });
        }

        public static void UpdatePDbMainThread(Action<PresentationRepository> update, bool transaction = false)
        {
            ThreadManager.RunOnMainThread(() => { UpdatePDb(update, transaction); });
        }

        public static void UpdateDbTransaction(Action<Repository> update)
        {
            UpdateDb(update, true);
        }

        /// <summary>
        /// The update returns a replacement value, and the cell receives only its Data part.
        /// </summary>
        public static void UpdateEncryptedAccountData(
            Func<EncryptedAccountData, EncryptedAccountData> update)
        {
            AccountDb.Repository.Value = update(AccountDb.Repository.Value);
            Cells.Db.Cells.AccountData.Update(AccountDb.Repository.Value.Data);
        }

        public static void UpdateEncryptedAccountDataTransaction(
            Func<EncryptedAccountData, EncryptedAccountData> update)
        {
            AccountDb.Repository.Value = update(AccountDb.Repository.Value);
            Cells.Db.Cells.AccountData.UpdateTransaction(AccountDb.Repository.Value.Data);
        }

        /// <summary>
        /// Unlike UpdateDb, there is no equality check: every call publishes a new copy.
        /// </summary>
        public static void UpdatePDb(Action<PresentationRepository> update, bool transaction = false)
        {
            update(PresentationRepository);

            var repo = new PresentationRepository(PresentationRepository);

            if (transaction)
            {
                ActivePDbCell.UpdateTransaction(repo);
            } else {
                ActivePDbCell.Update(repo);
            }
        }

        public static void UpdatePDbTransaction(Action<PresentationRepository> update)
        {
            UpdatePDb(update, true);
        }

        /// <summary>
        /// When Unity reports the model as "n/a", the fixed Platform.OS name is used instead, which
        /// gives "OSX" here.
        /// </summary>
        public static string DeviceName()
        {
            if (UnityEngine.SystemInfo.deviceModel != "n/a")
            {
                return UnityEngine.SystemInfo.deviceModel;
            }

            return Platform.OS switch
                {
                    OS.Windows => nameof(OS.Windows),
                    OS.OSX => nameof(OS.OSX),
                    OS.Linux => nameof(OS.Linux),
                    OS.iOS => nameof(OS.iOS),
                    OS.Android => nameof(OS.Android),
                    _ => "Unknown"
                };
        }

        /// <summary>
        /// Falls back to the DeviceId stored in the regular presentation repository.
        /// </summary>
        public static string DeviceIdentifier()
        {
            if (UnityEngine.SystemInfo.deviceUniqueIdentifier != "n/a")
            {
                return UnityEngine.SystemInfo.deviceUniqueIdentifier;
            }

            return PDb.Repository.Value.DeviceId.ToString();
        }
    }
}

using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.App.Stores.Audio;
using Galvetix.Welnotra.App.Stores.Audio.States;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Database;
using Galvetix.Welnotra.Domain.Repository.Defaults;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.StateManagement.CellStructure;
using UnityEngine;

namespace Welnotra.Tests.App
{
    /// <summary>
    /// The databases as Entry makes them on a first start (kept in memory), and the services as
    /// Entry.RegisterServices registers them.
    /// </summary>
    internal static class AppServices
    {
        public static void Register()
        {
            EngineLoop.Reset();
            Services.Clear();
            RepositorySerializerRegistrations.RegisterDeserializers();
            DefaultSnapshots.Load();
            DbUtils.AccountDb = new MemoryDb<EncryptedAccountData>(new EncryptedAccountData());
            DbUtils.ProDb = new MemoryDb<Repository>(Repository.DefaultWithSnapshots());
            DbUtils.PDb = new MemoryDb<PresentationRepository>(PresentationRepository.Default());
            DbUtils.TutorialDb = new MemoryDb<Repository>(Repository.DefaultWithFreeBanks());
            DbUtils.TutorialPDb = new MemoryDb<PresentationRepository>(DbUtils.DefaultTutorialPdb());

            var cellTree = new CellTree();
            var audioStore = new AudioStore(new AudioState());
            var audioCells = new AudioCells(cellTree, audioStore);
            var dbCells = new DbCells(cellTree);
            var pdbCells = new PDbCells(cellTree, dbCells, audioCells);
            Services.RegisterSingleton(cellTree);
            Services.RegisterSingleton(audioStore);
            Services.RegisterSingleton(audioCells);
            Services.RegisterSingleton(dbCells);
            Services.RegisterSingleton(pdbCells);

            // Initialize keeps the first instance made in this process; a new start makes a new one.
            typeof(CymaticActions).GetProperty(nameof(CymaticActions.Instance))!.SetValue(null, null);
            CymaticActions.Initialize();
        }
    }
}

/*
 * Runs application startup once, from Start. It registers deserializers and initializes Unity
 * services outside the editor. On iOS it sets the audio configuration, and it also sets up
 * DOTween. It then works out three database file paths under the persistent data folder and
 * deletes some of them if settings ask for it. The account, pro and presentation databases are
 * loaded in a fixed promise chain, and each one is stored in DbUtils. In-memory tutorial databases
 * are then built. Only after that does it register the cell services and open the login scene.
 * OnDestroy unsubscribes the LocalDbStorage handlers and disposes its timers.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.App.Cells;
using Galvetix.Welnotra.Domain.Repository;
using Galvetix.Welnotra.Domain.Repository.Database;
using Galvetix.Welnotra.Domain.Repository.Defaults;
using Galvetix.Welnotra.Domain.Repository.Interface;
using Galvetix.Welnotra.Domain.Repository.Models;
using Galvetix.Welnotra.Domain.Repository.Values.Immutable;
using Galvetix.Welnotra.Presentation.MidiExtensions;
using Galvetix.Welnotra.StateManagement.CellStructure;
using Galvetix.Welnotra.Utils.Assertions;
using System;
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using UnityServices = Unity.Services.Core.UnityServices;

namespace Galvetix.Welnotra.Presentation.Setup
{
  public class Entry : PersistentGameObjectSingleton<Entry>
  {
    [SerializeField]
    public CymasphereSettings settings;

    private bool _initialized;

    /// <summary>
    /// async void: once the services await returns, the rest of startup continues, and nothing
    /// awaits this method.
    /// </summary>
    private async void Start()
    {
      Debug.Log("Registering deserializers");
      RepositorySerializerRegistrations.RegisterDeserializers();

      Debug.Log("Initializing databases and services");
      settings.ShouldNotBeNull();
      Application.runInBackground = true;
      // The state check skips the call when services are already initialized or initializing.
      if (!Platform.IsEditor && UnityServices.State == Unity.Services.Core.ServicesInitializationState.Uninitialized)
      {
        Debug.Log("Initializing Unity services");
        await UnityServices.InitializeAsync();
        Debug.Log("Done initializing");
      }

      if (Platform.iOS)
      {
        Debug.Log("Changing audio buffer size");
        var audioConfiguration = AudioSettings.GetConfiguration();
        audioConfiguration.dspBufferSize = 256;
        audioConfiguration.sampleRate = 48000;
        AudioSettings.Reset(audioConfiguration);
      }

      Midi.AllSoundOff();

      DOTween.Init(true, false, LogBehaviour.Default);
      DOTween.SetTweensCapacity(settings.tweenCapacity, settings.sequenceCapacity);

      
      // Uses the platform separator throughout. For example, "a/b" becomes "a\b" on Windows, so it
      // matches the separators Path.Combine adds below.
      string basePath = Application.persistentDataPath.Replace('/', Path.DirectorySeparatorChar);
      Debug.Log($"Database Path: {basePath}");

      string accountPath = Path.Combine(basePath, "user.db");
      string proPath = Path.Combine(basePath, "cymasphere.db");
      string presentationPath = Path.Combine(basePath, "presentation.db");

      DefaultSnapshots.Load();

      // The account file is deleted before LocalDb loads it below, so the load does not see the
      // old file.
      if (settings.resetLoginInfo)
      {
        Debug.Log("Deleting login info");
        PresentationUtils.DeleteIfExists(accountPath);
      }
      
      if (settings.resetLocalDb)
      {
        Debug.Log("Resetting local db");
        PresentationUtils.DeleteIfExists(proPath);
        PresentationUtils.DeleteIfExists(presentationPath);
      }

      var presentationRepository = PresentationRepository.Default();
      var accountData = new EncryptedAccountData();
      var proRepository = Domain.Repository.Models.Repository.DefaultWithSnapshots();
      var tutorialRep = Domain.Repository.Models.Repository.DefaultWithFreeBanks();
      
      
      Debug.Log("Loading databases");
      // Each Then starts only after the previous load resolves. The DbUtils fields are therefore
      // set in order (account, pro, presentation, tutorial) before the final callback.
      // RegisterServices reads all five of them.
      PromiseExt.ThenOnMainThread(LocalDb<EncryptedAccountData>.Load(accountPath, accountData).Then(db =>
      {
        Debug.Log("Loaded account data");
        DbUtils.AccountDb = db;
      }).Then(() => LocalDb<Domain.Repository.Models.Repository>.Load(proPath, proRepository)).Then(db =>
      {
        Debug.Log("Loaded pro db data");
        DbUtils.ProDb = db;
      }).Then(() => LocalDb<PresentationRepository>.Load(presentationPath, presentationRepository)).Then(db =>
      {
        Debug.Log("Loaded presentation db");
        DbUtils.PDb = db;
      }).Then(() =>
      {
        Debug.Log("Loading tutorial db");
        DbUtils.TutorialDb = new MemoryDb<Domain.Repository.Models.Repository>(tutorialRep);
        DbUtils.TutorialPDb = new MemoryDb<PresentationRepository>(DbUtils.DefaultTutorialPdb());
      }), () =>
      {
        Debug.Log("Registering services");
        RegisterServices();
        _initialized = true;
        
        Debug.Log("Loading login scene");
        PresentationUtils.LoadLoginAsync();
      }).CatchOnMainThread(err =>
      {
        Debug.Log("Main Thread Catch");
        if (!Platform.IsEditor)
        {
          PresentationUtils.DeleteIfExists(accountPath);
          PresentationUtils.DeleteIfExists(proPath);
          PresentationUtils.DeleteIfExists(presentationPath);
        }
        UnityEngine.Debug.LogError($"Error loading local databases: {err}");
        Application.Quit(-1);
      });
    }

    private void OnDestroy()
    {
      for (int i = 0; !_initialized && i < 10000; i++)
      {
        // spin wait loop
      }
      
      // Each teardown step is wrapped in Try. If one step throws, it is logged as a warning and
      // the remaining unsubscribes and CleanUp still run.
      Try(() => Db.Cells.AccountData.Unsubscribe(LocalDbStorage.QueueAccountChange));
      Try(() => Db.Cells.ProRepository.Unsubscribe(LocalDbStorage.QueueProDbChange));
      Try(() => PDb.Cells.Repository.Unsubscribe(LocalDbStorage.QueuePdbChange));
      Try(LocalDbStorage.CleanUp);
    }

    /// <summary>
    /// Builds the cell graph on one shared CellTree. PDbCells takes dbCells and audioCells, so
    /// those must be created first.
    /// </summary>
    private void RegisterServices()
    {
      var cellTree = new CellTree();

      var audioStore = new App.Stores.Audio.AudioStore(new App.Stores.Audio.States.AudioState());
      var audioCells = new AudioCells(cellTree, audioStore);

      var dbCells = new DbCells(cellTree);
      var pdbCells = new PDbCells(cellTree, dbCells, audioCells);
      
      Services.RegisterSingleton(cellTree);
      Services.RegisterSingleton(audioStore);
      Services.RegisterSingleton(audioCells);
      Services.RegisterSingleton(dbCells);
      Services.RegisterSingleton(pdbCells);

      // Runs only after all five singletons are registered with Services.
      CymaticActions.Initialize();

      // These subscriptions link cell changes to LocalDbStorage's delayed commits. The pro and
      // account subscriptions pass true and the presentation one passes false.
      Db.Cells.AccountData.Subscribe(LocalDbStorage.QueueAccountChange, true);
      Db.Cells.ProRepository.Subscribe(LocalDbStorage.QueueProDbChange, true);
      pdbCells.Repository.Subscribe(LocalDbStorage.QueuePdbChange, false);
      
      // Each database, including the in-memory tutorial ones, is committed once after the
      // subscriptions are in place.
      DbUtils.AccountDb.Commit();
      DbUtils.ProDb.Commit();
      DbUtils.PDb.Commit();
      DbUtils.TutorialDb.Commit();
      DbUtils.TutorialPDb.Commit();
    }

    /// <summary>
    /// Catches every exception from the action and logs it as a warning. Nothing is rethrown to the
    /// caller.
    /// </summary>
    private void Try(Action action)
    {
      try
      {
        action.Invoke();
      }
      catch (Exception e)
      {
        Debug.LogWarning(e);
      }
    }
  }
}

/*
 * Delays and merges database writes. Each Queue method restarts a one-shot System.Threading.Timer
 * for 2000 ms, so a burst of changes leads to one commit two seconds after the last change. The
 * timers are created with an infinite due time, so they stay idle until first queued. Their
 * callbacks run on thread-pool threads. Each callback commits its DbUtils database and logs
 * success, or logs the failure as a warning.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Domain.Repository.Interface;

namespace Galvetix.Welnotra.Presentation.Setup
{
  using Threading = System.Threading;

  public static class LocalDbStorage
  {
    private const int CommitDelayMs = 2000;
    
    private static readonly Threading.Timer _accountTimer =
      new Threading.Timer(CommitAccountTimer, null, Threading.Timeout.Infinite, Threading.Timeout.Infinite);
    
    private static readonly Threading.Timer _proDbTimer =
      new Threading.Timer(CommitProDbTimer, null, Threading.Timeout.Infinite, Threading.Timeout.Infinite);
    
    private static readonly Threading.Timer _pdbTimer =
      new Threading.Timer(CommitPDbTimer, null, Threading.Timeout.Infinite, Threading.Timeout.Infinite);

    public static void CleanUp()
    {
      _proDbTimer.Dispose();
      _pdbTimer.Dispose();
    }
    
    public static void QueueAccountChange()
    {
      // Calling Change again before the timer fires pushes the deadline back. The period is
      // infinite, so the timer fires at most once per queue.
      _accountTimer.Change(CommitDelayMs, Threading.Timeout.Infinite);
    }

    public static void QueuePdbChange()
    {
      _pdbTimer.Change(CommitDelayMs, Threading.Timeout.Infinite);
    }

    public static void QueueProDbChange()
    {
      _proDbTimer.Change(CommitDelayMs, Threading.Timeout.Infinite);
    }

    private static void CommitAccountTimer(object _)
    {
      // Runs on a thread-pool thread, not Unity's main thread. DbUtils.AccountDb must already be
      // set by Entry before any change is queued.
      DbUtils.AccountDb.Commit().Then(() =>
      {
        UnityEngine.Debug.Log("Account committed");
      }).Catch(UnityEngine.Debug.LogWarning);
    }

    private static void CommitPDbTimer(object _)
    {
      DbUtils.PDb.Commit().Then(() =>
      {
        UnityEngine.Debug.Log("PDb committed");
      }).Catch(UnityEngine.Debug.LogWarning);
    }

    private static void CommitProDbTimer(object _)
    {
      DbUtils.ProDb.Commit().Then(() =>
      {
        UnityEngine.Debug.Log("Pro Db committed");
      }).Catch(UnityEngine.Debug.LogWarning);
    }
  }
}

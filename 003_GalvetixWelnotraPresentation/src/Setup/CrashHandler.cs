/*
 * Shows an error window and sends error reports to the server whenever a built player logs an
 * error, exception or assert. Awake checks that both serialized UI references are set. It then
 * subscribes to Unity's threaded log event, but only outside the editor. Each matching log entry
 * is passed to the main thread. There the window is opened, all collected log messages are
 * combined, and the report is sent while the quit button is disabled.
 */
using Galvetix.Welnotra.App;
using Galvetix.Welnotra.Presentation.Server;
using Galvetix.Welnotra.Utils.Assertions;
using Michsky.UI.ModernUIPack;
using UnityEngine;
using UnityEngine.UI;

namespace Galvetix.Welnotra.Presentation.Setup
{
  public class CrashHandler : PersistentGameObjectSingleton<CrashHandler>
  {
    [SerializeField]
    private ModalWindowManager errorMessageWindow;

    [SerializeField]
    private Button quitCymasphereButton;

    protected void Awake()
    {
      base.Awake();
      errorMessageWindow.ShouldNotBeNull();
      quitCymasphereButton.ShouldNotBeNull();

      if (!Application.isEditor)
      {
        // The threaded event can fire from any thread, which is why the handler below does no UI
        // work directly.
        Application.logMessageReceivedThreaded += ApplicationOnLogMessageReceivedThreaded;
      }
    }

    public void QuitCymasphere(int statusCode)
    {
      Application.Quit(statusCode);
    }

    private void ApplicationOnLogMessageReceivedThreaded(string condition, string stacktrace, LogType type)
    {
      if (Platform.IsEditor) return;
      if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
      {
        // Everything in this block touches Unity UI objects, so it is queued to the main thread
        // rather than run on the logging thread.
        Juce4Unity.ThreadManager.RunOnMainThread(() =>
        {
        errorMessageWindow.OpenWindow();
        // The button is disabled until ReportError has been called. It is then enabled again even
        // when there is no server instance.
        quitCymasphereButton.interactable = false;
        
        // Send logs to server
        string allLogMessages = AllLogMessages.Instance.Combine() ?? string.Empty;
        if (CymasphereServer.Instance != null)
        {
          CymasphereServer.Instance.ReportError(condition, stacktrace, type, allLogMessages);
        }
        quitCymasphereButton.interactable = true;
        });
      }
    }
  }
}

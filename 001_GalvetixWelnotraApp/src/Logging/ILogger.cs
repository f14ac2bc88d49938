/*
 * Logging contract with string and exception overloads at three levels: plain, warning and error.
 */
namespace Galvetix.Welnotra.App.Logging {
    public interface ILogger {
        void Log(string s);

        void LogError(string s);

        void LogWarning(string s);

        void Log(System.Exception e);

        void LogError(System.Exception e);

        void LogWarning(System.Exception e);
    }
}

// Stand-in for the platform's logging (UiPath.Studio.App.Logging), handing on to NLog.
namespace UiPath.Studio.App.Logging;

public static class LogManager
{
    /// <summary>Writes out the log messages still buffered.</summary>
    public static void Flush() => NLog.LogManager.Flush();
}

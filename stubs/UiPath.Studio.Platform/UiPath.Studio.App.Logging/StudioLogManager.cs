// Stand-in for the platform's log set-up (UiPath.Studio.App.Logging), handing on to NLog.
using NLog;
using NLog.Config;
using NLog.Targets;

namespace UiPath.Studio.App.Logging;

public static class StudioLogManager
{
    private const string Layout = "${longdate} ${level:uppercase=true} ${logger} ${message}${onexception:${newline}${exception:format=tostring}}";

    /// <summary>Logs of a program the designer starts go to a file named after it in the temporary folder.</summary>
    public static void Initialize(string appName)
        => InitializeForStandalone(null, appName);

    /// <summary>Logs go to <paramref name="logFile"/>, or to the program's file in the temporary folder when none is given.</summary>
    public static void InitializeForStandalone(string logFile, string appName)
    {
        var path = string.IsNullOrEmpty(logFile)
            ? Path.Combine(Path.GetTempPath(), "logs", appName + ".log")
            : logFile;
        var config = new LoggingConfiguration();
        config.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, new FileTarget("file") { FileName = path, Layout = Layout });
        LogManager.Configuration = config;
    }
}

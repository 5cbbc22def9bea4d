// Stand-in for the designer's output logger (UiPath.Studio.Workflow.Shared.Logging): with no output panel,
// the lines go to the program's log.
using NLog;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;

namespace UiPath.Studio.Workflow.Shared.Logging;

public sealed class RedirectingOutputLoggerService : IOutputLoggerService
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public void Log(LogEventArgs e) => Logger.Info(e.Message);
}

// Stand-in for the platform's output-log contracts (UiPath.Studio.Contracts): the designer's output panel.
using UiPath.Studio.Contracts.Logs;

namespace UiPath.Studio.Contracts;

public interface IOutputLoggerService
{
    void Log(LogEventArgs e);
}

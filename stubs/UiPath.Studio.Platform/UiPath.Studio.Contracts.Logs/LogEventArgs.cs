// Stand-in for the platform's output-log contracts (UiPath.Studio.Contracts.Logs).
using UiPath.Studio.Models;

namespace UiPath.Studio.Contracts.Logs;

public sealed class LogEventArgs : EventArgs
{
    public LogEventArgs(DateTime timestamp, string message, LogLevel level)
    {
        Timestamp = timestamp;
        Message = message;
        Level = level;
    }

    public DateTime Timestamp { get; }
    public string Message { get; }
    public LogLevel Level { get; }
}

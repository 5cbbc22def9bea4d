// Stand-in for the platform's logging (UiPath.Studio.App.Logging).
namespace UiPath.Studio.App.Logging;

public enum LogLevel
{
}

// Stand-in for the platform's output-log models (UiPath.Studio.Models).
namespace UiPath.Studio.Models;

public enum LogLevel
{
    Info,
}

// Stand-in for the platform's shared helpers (UiPath.Shared): an exception as a trace line.
namespace UiPath.Shared;

public static class ExceptionTraceMessages
{
    public static string CreateTraceMessage(this Exception exception) => $"{exception.GetType().FullName}: {exception.Message}{Environment.NewLine}{exception.StackTrace}";
}

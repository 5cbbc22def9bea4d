// Stand-in for the platform's shared helpers (UiPath.Shared).
using System.Diagnostics;

namespace UiPath.Shared;

public static class ExceptionMethods
{
    /// <summary>Writes the exception, with an optional message, to the trace listeners.</summary>
    public static void Trace(this Exception exception, string message = null)
        => System.Diagnostics.Trace.TraceError(message == null ? exception.ToString() : $"{message}: {exception}");

    /// <summary>Runs <paramref name="action"/>, trying again after <paramref name="delayMs"/> up to <paramref name="retries"/> times.</summary>
    public static void ExecuteWithRetry(Action action, int retries, int delayMs, bool traceRetries, bool rethrowLast)
    {
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                action();
                return;
            }
            catch (Exception ex) when (attempt < retries)
            {
                if (traceRetries)
                    ex.Trace($"Attempt {attempt + 1} of {retries + 1} failed");
                Thread.Sleep(delayMs);
            }
            catch (Exception ex) when (!rethrowLast)
            {
                ex.Trace();
                return;
            }
        }
    }
}

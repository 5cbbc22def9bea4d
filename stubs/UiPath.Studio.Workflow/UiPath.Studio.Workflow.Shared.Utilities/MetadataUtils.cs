// Stand-in for the designer's metadata helpers (UiPath.Studio.Workflow.Shared.Utilities): runs work that reads
// designer metadata, trying again when it fails with one of the given exception types.
using UiPath.Studio.Workflow.Shared.Services;

namespace UiPath.Studio.Workflow.Shared.Utilities;

public sealed class MetadataUtils(MemoryWatchdog memoryWatchdog, Type[] retryOn = null, object options = null)
{
    public async Task ExecuteWithMetadataStoreExceptionRetryAsync(Action action, bool traceRetries = false, int retries = 5, int delayMs = 1000)
    {
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                action();
                return;
            }
            catch (Exception ex) when (attempt < retries && retryOn?.Contains(ex.GetType()) == true && !memoryWatchdog.IsLow)
            {
                if (traceRetries)
                    System.Diagnostics.Trace.TraceWarning($"Retrying after {ex.GetType().Name}: {ex.Message}");
                await Task.Delay(delayMs);
            }
        }
    }
}

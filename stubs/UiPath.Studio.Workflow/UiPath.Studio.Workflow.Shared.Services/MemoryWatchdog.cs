// Stand-in for the designer's memory watchdog (UiPath.Studio.Workflow.Shared.Services).
namespace UiPath.Studio.Workflow.Shared.Services;

public sealed class MemoryWatchdog(DeviceMemoryInfo memoryInfo)
{
    /// <summary>True when less than a tenth of the memory the process may use is left.</summary>
    public bool IsLow => memoryInfo.AvailableBytes < memoryInfo.TotalBytes / 10;
}

public sealed class DeviceMemoryInfo
{
    public long TotalBytes => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;

    public long AvailableBytes => TotalBytes - GC.GetGCMemoryInfo().MemoryLoadBytes;
}

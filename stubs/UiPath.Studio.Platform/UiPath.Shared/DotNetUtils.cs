// Stand-in for the platform's shared helpers (UiPath.Shared).
namespace UiPath.Shared;

public static class DotNetUtils
{
    public static bool IsWindows => OperatingSystem.IsWindows();
}

// Stand-in for the platform's portability helpers (UiPath.Studio.Shared.Utilities).
using System.Runtime.InteropServices;

namespace UiPath.Studio.Shared.Utilities;

public static class PortableUtils
{
    public static bool IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    /// <summary>Off Windows, turns the Windows separators of a path the designer wrote into '/'.</summary>
    public static string FixPathSeparators(this string path) => IsWindows ? path : path.Replace('\\', '/');
}

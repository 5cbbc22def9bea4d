// Stand-in for the platform's shared helpers (UiPath.Shared.Extensions).
namespace UiPath.Shared.Extensions;

public static class RelativePathExtensions
{
    /// <summary>The path relative to <paramref name="baseDirectory"/>, '/'-separated; the path itself when it is elsewhere.</summary>
    public static string MakeRelative(this string path, string baseDirectory)
    {
        if (string.IsNullOrEmpty(baseDirectory))
            return path.EnforcePrimaryDirectorySeparator();
        var relative = Path.GetRelativePath(baseDirectory, path);
        return (Path.IsPathRooted(relative) ? path : relative).EnforcePrimaryDirectorySeparator();
    }

    public static string EnforcePrimaryDirectorySeparator(this string path) => path?.Replace('\\', '/');
}

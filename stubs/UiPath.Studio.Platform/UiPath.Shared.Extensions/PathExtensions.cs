// Stand-in for the platform's shared helpers (UiPath.Shared.Extensions).
namespace UiPath.Shared.Extensions;

public static class PathExtensions
{
    /// <summary>
    /// Whether two paths name the same file: both made full, with either separator and no trailing one;
    /// case is ignored where the file system ignores it (Windows).
    /// </summary>
    public static bool IsPathEqual(this string path, string other)
    {
        if (path == null || other == null)
        {
            return path == other;
        }

        return string.Equals(Normalize(path), Normalize(other),
            OperatingSystem.IsWindows() ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }

    private static string Normalize(string path)
        => Path.GetFullPath(path.Replace('\\', '/')).TrimEnd('/', '\\');
}

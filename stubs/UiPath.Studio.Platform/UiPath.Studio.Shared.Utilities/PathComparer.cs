// Stand-in for the platform's shared helpers (UiPath.Studio.Shared.Utilities).
namespace UiPath.Studio.Shared.Utilities;

/// <summary>Compares paths by their full form, with either separator.</summary>
public sealed class PathComparer(StringComparison comparison) : IEqualityComparer<string>
{
    public static readonly PathComparer OrdinalIgnoreCase = new(StringComparison.OrdinalIgnoreCase);

    public bool Equals(string x, string y) => string.Equals(Normalize(x), Normalize(y), comparison);

    public int GetHashCode(string path) => string.GetHashCode(Normalize(path) ?? string.Empty, comparison);

    private static string Normalize(string path) => path == null ? null : Path.GetFullPath(path.Replace('\\', '/')).TrimEnd('/');
}

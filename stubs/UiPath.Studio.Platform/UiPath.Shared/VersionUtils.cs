// Stand-in for the platform's shared helpers (UiPath.Shared).
namespace UiPath.Shared;

public static class VersionUtils
{
    /// <summary>Reads a dotted version of two to four numbers.</summary>
    public static bool TryParse(string text, out Version version) => Version.TryParse(text, out version);
}

// Stand-in for the platform's shared helpers (UiPath.Shared).
using System.Collections.Concurrent;
using System.Reflection;

namespace UiPath.Shared;

public static class AssemblyNameCache
{
    private static readonly ConcurrentDictionary<Assembly, string> ShortNames = new();

    /// <summary>The assembly's simple name, read once per assembly.</summary>
    public static string GetCachedShortName(this Assembly assembly)
        => ShortNames.GetOrAdd(assembly, a => a.GetName().Name);
}

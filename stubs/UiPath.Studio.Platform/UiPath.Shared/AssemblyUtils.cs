// Stand-in for the platform's shared helpers (UiPath.Shared).
using System.Reflection;

namespace UiPath.Shared;

public static class AssemblyUtils
{
    /// <summary>Of the assemblies with the given simple name, the one of the highest version; null when none has it.</summary>
    public static Assembly LatestOrDefault(string shortName, IEnumerable<Assembly> assemblies)
        => assemblies.Where(a => a.GetCachedShortName() == shortName).MaxBy(a => a.GetName().Version);
}

// Stand-in for the designer platform's helpers (UiPath.Studio.Platform.Contracts).
using System.Reflection;

using UiPath.Shared;

namespace UiPath.Studio.Platform.Contracts;

public static class AssemblyUtils
{
    /// <summary>Of the assemblies with the given simple name, the one of the highest version; null when none has it.</summary>
    public static Assembly LatestOrDefault(string shortName, IEnumerable<Assembly> assemblies)
        => assemblies.Where(a => a.GetCachedShortName() == shortName).MaxBy(a => a.GetName().Version);
}

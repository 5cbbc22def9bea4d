// Stand-in for the designer's assembly handling (UiPath.Studio.Workflow.Shared.AssemblyHandling).
using System.Reflection;

namespace UiPath.Studio.Workflow.Shared.AssemblyHandling;

public static class ActivityAssemblyUtils
{
    /// <summary>The core activity assemblies, loaded on first use.</summary>
    public static IReadOnlyList<Assembly> CoreActivitiesAssemblies { get; } = [typeof(System.Activities.Activity).Assembly];

    /// <summary>Whether the assembly may register activities: any loaded from a file that is not a core one.</summary>
    public static bool IsRegistrationCandidate(Assembly assembly) => !assembly.IsDynamic && !CoreActivitiesAssemblies.Contains(assembly);
}

/// <summary>The file of an assembly a project references.</summary>
public interface IReferencedAssembliesProvider
{
    string GetAssembly(AssemblyName assemblyName);
}

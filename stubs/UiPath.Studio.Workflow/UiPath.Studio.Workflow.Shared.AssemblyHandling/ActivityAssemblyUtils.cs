// Stand-in for the designer's assembly handling (UiPath.Studio.Workflow.Shared.AssemblyHandling).
using System.Reflection;

namespace UiPath.Studio.Workflow.Shared.AssemblyHandling;

public static class ActivityAssemblyUtils
{
    /// <summary>The core activity assemblies, loaded on first use.</summary>
    public static IReadOnlyList<Assembly> CoreActivitiesAssemblies { get; } = [typeof(System.Activities.Activity).Assembly];
}

/// <summary>The file of an assembly a project references.</summary>
public interface IReferencedAssembliesProvider
{
    string GetAssembly(AssemblyName assemblyName);
}

// Stand-in for the designer's project model (UiPath.Project).
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Project;

public interface IWorkflowProject
{
    /// <summary>The path of the project's project.json.</summary>
    string FilePath { get; }
    string Name { get; }
    TargetFramework TargetFramework { get; }
    IEnumerable<string> ReferencedAssemblies { get; }
    IEnumerable<ProjectPackage> ReferencedPackages { get; }
}

public enum TargetFramework
{
    Legacy,
    Windows,
    Portable,
}

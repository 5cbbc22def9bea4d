// Stand-in for the platform's packaging contracts (UiPath.Studio.Contracts.Packaging).
namespace UiPath.Studio.Contracts.Packaging;

/// <summary>A package the project depends on: its id and the version (or version range) asked for.</summary>
[Serializable]
public sealed class ProjectPackage
{
    public string Id { get; set; }
    public string Version { get; set; }
}

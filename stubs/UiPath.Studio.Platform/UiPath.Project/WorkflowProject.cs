// Stand-in for the designer's project model (UiPath.Project): a project read from its project.json.
using Newtonsoft.Json;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Project;

public class WorkflowProject : IWorkflowProject
{
    private ProjectPackage[] _referencedPackages;

    [JsonIgnore]
    public string FilePath { get; set; }

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("targetFramework")]
    public TargetFramework TargetFramework { get; set; } = TargetFramework.Legacy;

    /// <summary>The "dependencies" of project.json: package id to version range.</summary>
    [JsonProperty("dependencies")]
    public Dictionary<string, string> Dependencies { get; set; } = new();

    [JsonIgnore]
    public IEnumerable<string> ReferencedAssemblies { get; set; } = [];

    [JsonIgnore]
    public IEnumerable<ProjectPackage> ReferencedPackages =>
        _referencedPackages ?? Dependencies.Select(d => new ProjectPackage { Id = d.Key, Version = d.Value }).ToArray();

    /// <summary>Sets the packages the project is known to use, in place of those project.json names.</summary>
    public void SetReferencedPackages(ProjectPackage[] packages) => _referencedPackages = packages;
}

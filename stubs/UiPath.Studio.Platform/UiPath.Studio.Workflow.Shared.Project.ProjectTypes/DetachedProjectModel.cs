// Stand-in for the designer's detached project model (UiPath.Studio.Workflow.Shared.Project.ProjectTypes):
// a project used outside the designer, with the assemblies its caller adds.
using UiPath.Project;

namespace UiPath.Studio.Workflow.Shared.Project.ProjectTypes;

public sealed class DetachedProjectModel
{
    public DetachedProjectModel(IWorkflowProject project) => InternalProject = (WorkflowProject)project;

    public WorkflowProject InternalProject { get; }

    public IEnumerable<string> ReferencedAssemblies => InternalProject.ReferencedAssemblies;

    /// <summary>Adds assemblies the project references besides its own (those its packages hold).</summary>
    public void SetAdditionalReferencedAssemblies(string[] assemblies)
        => InternalProject.ReferencedAssemblies = InternalProject.ReferencedAssemblies.Concat(assemblies ?? []).Distinct().ToArray();
}

// Stand-in for the designer's detached project model (UiPath.Studio.Workflow.Shared.Project.ProjectTypes):
// a project used outside the designer, with the assemblies its caller adds.
using UiPath.Project;

namespace UiPath.Studio.Workflow.Shared.Project.ProjectTypes;

public sealed class DetachedProjectModel
{
    private string[] _additionalReferencedAssemblies = [];

    public DetachedProjectModel(IWorkflowProject project) => InternalProject = (WorkflowProject)project;

    public WorkflowProject InternalProject { get; }

    public IEnumerable<string> ReferencedAssemblies => InternalProject.ReferencedAssemblies.Concat(_additionalReferencedAssemblies).Distinct();

    public void SetAdditionalReferencedAssemblies(string[] assemblies) => _additionalReferencedAssemblies = assemblies ?? [];
}

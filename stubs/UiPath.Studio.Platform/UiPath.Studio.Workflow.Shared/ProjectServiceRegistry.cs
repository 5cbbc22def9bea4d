// Stand-in for the designer's project registrations (UiPath.Studio.Workflow.Shared).
using UiPath.Studio.Contracts;
using UiPath.Studio.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.Workflow.Shared;

public static class ProjectServiceRegistry
{
    /// <summary>Makes Func&lt;IWorkflowProject, DetachedProjectModel&gt; give a new model for each project.</summary>
    public static void RegisterDetachedProjectModel(this IServiceLocator serviceLocator)
        => serviceLocator.RegisterType<DetachedProjectModel>(RegistrationType.Transient);
}

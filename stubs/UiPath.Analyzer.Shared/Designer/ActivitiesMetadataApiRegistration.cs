// Stand-in for the designer's activity metadata registration (UiPath.Studio.Workflow.Shared.ActivitiesMetadata): an
// activities assembly that declares metadata but no registration class of its own is registered by the design-time
// assembly beside it ("<name>.Design"), when that one exports an IRegisterWorkflowDesignApi.
using System.Reflection;
using UiPath.Studio.Activities.Api;

namespace UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

public static class ActivitiesMetadataApiRegistrationService
{
    public static IRegisterWorkflowDesignApi GetApiRegistrationIfAvailable(Assembly assembly, ActivitiesAssemblyInformation information, IEnumerable<Assembly> contextAssemblies)
    {
        var designName = assembly.GetName().Name + ".Design";
        var registrationType = contextAssemblies?
            .Where(a => a.GetName().Name == designName)
            .SelectMany(a => a.GetExportedTypes())
            .FirstOrDefault(t => t.IsClass && !t.IsAbstract && typeof(IRegisterWorkflowDesignApi).IsAssignableFrom(t));
        return registrationType == null ? null : (IRegisterWorkflowDesignApi)Activator.CreateInstance(registrationType);
    }
}

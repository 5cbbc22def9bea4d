/*
 * Runs a services repair for a workflow project and its referenced assembly paths, reporting
 * progress text.
 */
using UiPath.Project;

namespace UiPath.Studio.AssemblyCompilerHost.Interfaces;

public interface IProjectAssemblyRepairService
{
    Task<IEnumerable<string>> StartServicesRepair(
        IWorkflowProject project,
        IEnumerable<string> referencedAssemblies,
        IProgress<string> progress,
        CancellationToken ct = default
    );
}

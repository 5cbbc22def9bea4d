/*
 * The package binding references found in one workflow, named by its InvokerFileName.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryPackageBindingReferencesResult : IInvokerWorkflowId
{
    public string InvokerFileName { get; set; }

    public List<PackageBindingReference> References { get; set; } = new();
}

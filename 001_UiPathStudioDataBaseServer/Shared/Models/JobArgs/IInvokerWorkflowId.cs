namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>A record or result that belongs to one workflow file (its file id).</summary>
public interface IInvokerWorkflowId
{
    string InvokerFileName { get; }
}

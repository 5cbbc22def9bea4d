using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.DataAccess.Models;

/// <summary>
/// Represents a <see cref="ParseJobResultBase{TTypePropertyValue}"/> that was serialized into the database.
/// </summary>
public sealed class WorkflowDbRecord : ParseJobResultBase<BinaryZipValue>, IInvokerWorkflowId
{
    /// <inheritdoc />
    public string InvokerFileName => FileName;
}

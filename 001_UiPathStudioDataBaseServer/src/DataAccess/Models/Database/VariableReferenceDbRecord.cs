using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.DataAccess.Models.Database;

/// <summary>
/// Represents an <see cref="VariableReference"/> record that was serialized into the database.
/// </summary>
public sealed class VariableReferenceDbRecord : ChunkedWorkflowReferences<VariableReference>
{
}

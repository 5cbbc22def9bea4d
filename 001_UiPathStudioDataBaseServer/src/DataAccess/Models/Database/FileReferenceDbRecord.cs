using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.DataAccess.Models.Database;

/// <summary>
/// Represents an <see cref="FileReference"/> record that was serialized into the database.
/// </summary>
public sealed class FileReferenceDbRecord : ChunkedWorkflowReferences<FileReference>
{
}

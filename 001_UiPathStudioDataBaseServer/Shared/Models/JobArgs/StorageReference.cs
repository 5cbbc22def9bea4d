/*
 * Names a variable kept in a storage bucket, with its type and storage id and the id and display
 * name of its activity.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>A variable kept in a storage bucket.</summary>
public sealed class StorageReference
{
    public string StorageId { get; set; }

    public string BucketName { get; set; }

    public string VariableName { get; set; }

    public string VariableType { get; set; }

    public string ActivityId { get; set; }

    public string ActivityDisplayName { get; set; }
}

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>An activity that invokes another workflow file.</summary>
public sealed class FileReference
{
    public ActivityReference Activity { get; set; }

    public string ReferencedFileName { get; set; }

    public bool HasLiteralExpression { get; set; }
}

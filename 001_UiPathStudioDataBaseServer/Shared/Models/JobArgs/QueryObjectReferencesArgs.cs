namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryObjectReferencesArgs : DataBaseParseArgs
{
    /// <summary>The object ids to look for; null for all.</summary>
    public string[] References { get; set; }
}

/*
 * Query arguments that add a referenced class name and an activity type id.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryActivityReferencesArgs : DataBaseParseArgs
{
    public string ReferencedClassName { get; set; }

    public string ActivityTypeId { get; set; }
}

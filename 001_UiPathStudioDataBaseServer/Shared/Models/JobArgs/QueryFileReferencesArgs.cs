/*
 * Query arguments that add one referenced file name.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryFileReferencesArgs : DataBaseParseArgs
{
    public string ReferencedFileName { get; set; }
}

/*
 * One JSON value stored under a key for a file.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryJsonRecordResult
{
    public string FileName { get; set; }

    public string Key { get; set; }

    public string JsonValue { get; set; }
}

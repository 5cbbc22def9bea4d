/*
 * Query arguments that add record keys, an empty array by default.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryJsonRecordArgs : DataBaseParseArgs
{
    public string[] Keys { get; set; } = [];
}

/*
 * A file name paired with the bytes of its hash.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryFileHashResult
{
    public string FileName { get; set; }

    public byte[] Hash { get; set; }
}

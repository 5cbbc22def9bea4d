/*
 * Stores a file hash result together with a parse-error flag; both CopyFrom overloads let the base
 * copy its fields first, then copy the flag.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Models.Jobs;

namespace UiPath.Studio.DataBaseServer.DataAccess.Models;

public sealed class DetectChangesDbRecord : FileHashDbRecord, ICopyFrom<DetectChangesResult>, ICopyFrom<DetectChangesDbRecord>
{
    public bool HasParseError { get; set; }

    public void CopyFrom(DetectChangesResult other)
    {
        base.CopyFrom(other);
        HasParseError = other.HasParseError;
    }

    public void CopyFrom(DetectChangesDbRecord other)
    {
        base.CopyFrom(other);
        HasParseError = other.HasParseError;
    }
}

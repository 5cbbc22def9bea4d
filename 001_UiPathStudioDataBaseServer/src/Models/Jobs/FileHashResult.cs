/*
 * Hash state of one file, stored with LiteDB using FileName as the document id. CopyFrom
 * overwrites all three fields and shares the other result's Hash array reference instead of
 * cloning it.
 */
using LiteDB;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.DataAccess.Models;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public class FileHashResult: ICopyFrom<FileHashResult>
{
    [BsonId]
    public string FileName { get; set; }

    public byte[] Hash { get; set; }

    public long LastWriteTimeUtcTicks { get; set; }

    public virtual void CopyFrom(FileHashResult other)
    {
        this.FileName = other.FileName;
        this.LastWriteTimeUtcTicks = other.LastWriteTimeUtcTicks;
        this.Hash = other.Hash;
    }
}

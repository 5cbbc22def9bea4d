/*
 * Holds a single environment signature string that is also the document id.
 */
using LiteDB;

namespace UiPath.Studio.DataBaseServer.DataAccess.Models;

public sealed class MetadataDbRecord
{
    [BsonIdAttribute]
    public string EnvironmentSignature { get; set; }
}

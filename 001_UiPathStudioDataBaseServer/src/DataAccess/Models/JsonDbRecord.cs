/*
 * Holds one JSON string per file and key, looked up by a composite document id.
 */
using LiteDB;

namespace UiPath.Studio.DataBaseServer.DataAccess.Models
{
    public sealed class JsonDbRecord
    {
        [BsonId]
        public string Id { get; set; } // fileName:key

        public string FileName { get; set; }
        public string Key { get; set; }
        public string JsonValue { get; set; }
    }
}

/*
 * Reads and removes JSON values stored per file and key, and checks whether a storage id is still
 * referenced by any file.
 */
using System.Linq.Expressions;

using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models;

namespace UiPath.Studio.DataBaseServer.DataAccess
{
    public static class JsonDbRecordExtensions
    {
        public static JsonDbRecord GetJsonRecord(this IDbServiceContext context, string fileName, string key)
        {
            // Example: file "Main.xaml" and key "settings" give the id "Main.xaml:settings", which
            // must match how the record was stored.
            var id = $"{fileName}:{key}";
            return context.FindById<JsonDbRecord>(id);
        }

        public static int DeleteJsonRecordsForFile(this IDbServiceContext context, string fileName)
        {
            // Returns how many documents were removed; zero when the file had none.
            return context.Delete<JsonDbRecord>(r => r.FileName == fileName);
        }

        public static IEnumerable<JsonDbRecord> FindJsonRecordsByKey(this IDbServiceContext context, string key)
        {
            var findArgs = new CustomFindArgs<JsonDbRecord>();
            findArgs.AddFilter(records => records.Where(r => r.Key == key));
            return context.Find(findArgs);
        }

        public static IEnumerable<JsonDbRecord> FindStorageReferences(this IDbServiceContext context, string storageId)
        {
            // Storage references are records whose key carries a "storage:" prefix, e.g. storage
            // id "abc" gives key "storage:abc".
            var key = $"storage:{storageId}";
            return context.FindJsonRecordsByKey(key);
        }

        public static bool IsStorageResourceInUse(this IDbServiceContext context, string storageId)
        {
            var records = context.FindStorageReferences(storageId);
            return records.Any();
        }

        public static bool IsStorageResourceInUseByOtherFiles(this IDbServiceContext context, string storageId, string excludeFileName)
        {
            var records = context.FindStorageReferences(storageId);
            // An empty result gives false; the file-name test is an exact, case-sensitive string
            // comparison.
            return records.Any(r => r.FileName != excludeFileName);
        }
    }
}

/*
 * Runs a callback on the collection named after the record type's short name, with ObjectId auto
 * ids, so each record type gets its own collection.
 */
using LiteDB;

using UiPath.Studio.DataBaseServer.Shared.Models;

namespace UiPath.Studio.DataBaseServer.DataAccess;

/// <summary>
/// Extension methods for a <see cref="LiteDatabase"/> instance
/// </summary>
public static class LiteDatabaseExtension
{
    public static TResult ExecuteInCollectionContext<TRecord, TResult>(this LiteDatabase db, Func<ILiteCollection<TRecord>, TResult> func)
    {
        var collectionContext = db.GetCollection<TRecord>(typeof(TRecord).Name, BsonAutoId.ObjectId);
        return func(collectionContext);
    }
}

/*
 * Reads, replaces and deletes reference records per invoking workflow file, keyed by that file's
 * name.
 */
using System.Linq.Expressions;

using LiteDB;

using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.DataAccess;

internal static class DbContextExtensions
{
    public static IEnumerable<TRecord> FindAllRecordsForFile<TRecord>(this IDbServiceContext context, string invokerFileName)
        where TRecord : IInvokerWorkflowId
    {
        // Chunked record types can have several documents per file, so they are matched with a
        // filtered query; other types hold one document per file, whose id is the file name
        // itself.
        if (typeof(IHasChunkId).IsAssignableFrom(typeof(TRecord)))
        {
            var findArgs = new CustomFindArgs<TRecord>();
            findArgs.AddFilter(records => records.Where(r => r.InvokerFileName == invokerFileName));
            var starter = context.Find(findArgs);
            // A null result from Find becomes an empty sequence, so callers can always enumerate.
            return starter ?? [];
        }

        return context.FindById<TRecord>(invokerFileName) is { } record ? new[] { record } : [];
    }

    public static void InsertChunks<TRecord>(this IDbServiceContext context, IEnumerable<TRecord> records)
        where TRecord : IInvokerWorkflowId
    {
        // Only the first record's file name is used, so all records passed in are taken to belong
        // to that one file; an empty or nameless batch writes nothing.
        var invokerFileName = records.FirstOrDefault()?.InvokerFileName;
        if (string.IsNullOrEmpty(invokerFileName))
        {
            return;
        }

        // Clearing first removes old chunks that the new set would not overwrite, e.g. 5 stored
        // chunks replaced by 3.
        DeleteChunks<TRecord>(context, invokerFileName);
        context.InsertOrUpdateItems(records);
    }

    public static void DeleteChunks<TRecord>(this IDbServiceContext context, string invokerFileName)
        where TRecord : IInvokerWorkflowId
    {
        context.Delete<TRecord>(s => ((IInvokerWorkflowId)s).InvokerFileName == invokerFileName);
    }
}

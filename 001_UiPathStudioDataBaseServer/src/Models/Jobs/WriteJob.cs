/*
 * Turns a batch of parse results into database records and writes them in one transaction. Each
 * input first becomes a PendingRecord built by the record factory, so all records exist before the
 * database is touched. The workflow and change records are then upserted, followed by each
 * reference kind. For every reference kind, a file with no new data has its old data deleted, so
 * stored references follow the latest parse. Disk-full I/O errors and oversized-document LiteDB
 * errors are rethrown as DatabaseException with a specific result code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Nito.Disposables.Internals;
using UiPath.Studio.App.Exceptions;
using UiPath.Studio.DataBaseServer.DataAccess;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class WriteJob : JobBase, IWriteFileModelJob
{
    private readonly IDbService _dataBase;
    private readonly IDbRecordFactory _dbRecordFactory;
    private readonly IReadOnlyCollection<ParseJobResult> _input;

    public WriteJob(IJobContext context, IReadOnlyCollection<ParseJobResult> input, IDbService dataBase, IDbRecordFactory dbRecordFactory)
        : base(context)
    {
        _input = input;
        _dataBase = dataBase;
        _dbRecordFactory = dbRecordFactory;
    }

    /// <summary>
    /// Lets callers build a job from only a context and its input, since the database service and
    /// record factory are not part of this signature.
    /// </summary>
    public delegate IWriteFileModelJob Factory(IJobContext context, IReadOnlyCollection<ParseJobResult> input);

    public override void Execute(IJobExecuteArgs args)
    {
        try
        {
            // building
            var pendingRecords = new List<PendingRecord>();
            foreach (var item in _input)
            {
                var workflowRecord = item.WorkflowRecord;
                var changesRecord = _dbRecordFactory.CreateDetectChangesRecord(item.DetectChangesResult);
                // A null or empty Error gives false, so only a non-empty error message marks the
                // file as having a parse error.
                changesRecord.HasParseError = !string.IsNullOrEmpty(item.Error);
                var pendingRecord = new PendingRecord(
                    workflowRecord,
                    changesRecord,
                    _dbRecordFactory.CreateFileReferenceDbRecords(item),
                    _dbRecordFactory.CreateObjectReferenceDbRecords(item),
                    _dbRecordFactory.CreateActivityReferenceDbRecords(item),
                    _dbRecordFactory.CreateVariableReferenceDbRecords(item),
                    _dbRecordFactory.CreatePackageBindingReferenceDbRecords(item),
                    _dbRecordFactory.CreateTriggerReferenceDbRecord(item),
                    _dbRecordFactory.CreateStorageReferenceRecords(item));
                pendingRecords.Add(pendingRecord);
            }

            // writing
            using var dbContext = _dataBase.CreateContext(false);
            // Commit is the last step, so it runs only if every write before it returned without
            // throwing.
            using var transaction = dbContext.BeginTrans();
            // WhereNotNull skips null workflow records so they are not passed to the upsert.
            dbContext.InsertOrUpdateItems(pendingRecords.Select(s => s.Workflow).WhereNotNull());
            dbContext.InsertOrUpdateItems(pendingRecords.Select(s => s.Changes).WhereNotNull());

            // Each chunked reference kind is handled separately. The same file can get new chunks
            // of one kind and have another kind deleted.
            UpdateChunkedRecords(pendingRecords, dbContext, r => r.FileReferences);
            UpdateChunkedRecords(pendingRecords, dbContext, r => r.ObjectReferences);
            UpdateChunkedRecords(pendingRecords, dbContext, r => r.ActivityReferences);
            UpdateChunkedRecords(pendingRecords, dbContext, r => r.VariableReferences);
            UpdateChunkedRecords(pendingRecords, dbContext, r => r.PackageBindingReferences);
            // A trigger reference is a single record per file, not a set of chunks, so it uses the
            // id-based upsert and delete path.
            UpdateRecord(pendingRecords, dbContext, r => r.TriggerReference);
            UpdateStorageReferenceRecords(pendingRecords, dbContext);

            transaction.Commit();
        }
        catch (System.IO.IOException ex) when (ex.IsDiskFullException())
        {
            // Only disk-full I/O errors are wrapped here. Any other IOException propagates
            // unchanged.
            throw new Shared.Exceptions.DatabaseException(LocalizationResources.strings.DataBaseDiskFullError, Shared.Exceptions.DatabaseException.Result.OutOfDiskSpace, ex);
        }
        catch (LiteDB.LiteException ex)
        {
            System.Diagnostics.Trace.TraceError($"LiteDB Exception: {ex.Message}");
            // Only a message containing this text becomes DocumentExceededLimit. Other LiteDB
            // errors are rethrown by the bare throw with their stack intact.
            if (ex.Message.Contains("Document size exceed"))
            {
                throw new Shared.Exceptions.DatabaseException(LocalizationResources.strings.DataBaseDocumentExceedLimit, Shared.Exceptions.DatabaseException.Result.DocumentExceededLimit, ex);
            }

            throw;
        }
    }

    private static void UpdateRecord<T>(List<PendingRecord> records, IDbServiceContext dbContext, Func<PendingRecord, T?> getSpecificRecord)
        where T : class
    {
        // All non-null records are upserted in one call, and then the null entries are handled one
        // by one.
        dbContext.InsertOrUpdateItems(records.Select(s => getSpecificRecord(s)).WhereNotNull());
        foreach (var recordToPotentiallyDelete in records)
        {
            if (getSpecificRecord(recordToPotentiallyDelete) == null)
            {
                // The change record's file name serves as the id. If a file used to have a trigger
                // and now has none, its old trigger record is removed.
                dbContext.DeleteById<T>(recordToPotentiallyDelete.Changes.FileName);
            }
        }
    }

    private static void UpdateChunkedRecords<T>(List<PendingRecord> records, IDbServiceContext dbContext, Func<PendingRecord, IReadOnlyCollection<T>?> getChunks)
        where T : class, IInvokerWorkflowId
    {
        foreach (var record in records)
        {
            var chunks = getChunks(record);
            // Both a null and an empty collection count as no data, so the file's existing chunks
            // of type T are deleted.
            if (chunks != null && chunks.Count > 0)
            {
                dbContext.InsertChunks(chunks);
            }
            else
            {
                dbContext.DeleteChunks<T>(record.Changes.FileName);
            }
        }
    }

    private static void UpdateStorageReferenceRecords(List<PendingRecord> records, IDbServiceContext dbContext)
    {
        foreach (var record in records)
        {
            // All storage entries for the file are removed first, matched by the "storage:" key
            // prefix. Re-inserting replaces the set, so a file that had two entries and now has
            // none ends with zero.
            dbContext.Delete<JsonDbRecord>(r => r.FileName == record.Changes.FileName && r.Key != null && r.Key.StartsWith("storage:", StringComparison.Ordinal));

            if (record.StorageReferences?.Count > 0)
            {
                dbContext.InsertOrUpdateItems(record.StorageReferences);
            }
        }
    }

    /// <summary>
    /// Groups all records built from one parse result, so the write phase can pick out each kind
    /// across the whole batch.
    /// </summary>
    private record PendingRecord(
        WorkflowDbRecord Workflow,
        DetectChangesDbRecord Changes,
        IReadOnlyCollection<FileReferenceDbRecord> FileReferences,
        IReadOnlyCollection<ObjectReferenceDbRecord> ObjectReferences,
        IReadOnlyCollection<ActivityReferenceDbRecord> ActivityReferences,
        IReadOnlyCollection<VariableReferenceDbRecord> VariableReferences,
        IReadOnlyCollection<PackageBindingReferenceDbRecord> PackageBindingReferences,
        TriggerReferenceDbRecord TriggerReference,
        IReadOnlyCollection<JsonDbRecord> StorageReferences);
}

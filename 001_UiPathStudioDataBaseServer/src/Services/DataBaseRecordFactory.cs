/*
 * Builds database records from parse-job results and other job outputs, and keys each one by the
 * file id that the path service returns instead of by the raw file name. Reference lists
 * (activity, variable, file, object and package binding) go to
 * DatabaseRecordChunkUtils.CreateSizeAwareChunks. A lambda there wraps each chunk in a record that
 * carries the invoker's file id. Storage references are grouped into one JSON record per storage
 * id, and workflow records store their model through BinaryZipValueFactory. The only state is the
 * injected path service, so every method works on its arguments alone.
 */
using System.Text.Json;

using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.DataAccess.Models;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

namespace UiPath.Studio.DataBaseServer.Services;

internal sealed class DataBaseRecordFactory(IDbPathService dbPathService) : IDbRecordFactory
{
    /// <summary>
    /// The value is serialized with the default System.Text.Json options. Id joins file id and key,
    /// so file id "abc" with key "settings" gives "abc:settings", and the same key under two files
    /// gives two distinct ids.
    /// </summary>
    public JsonDbRecord CreateJsonRecord<T>(string fileName, string key, T value)
    {
        var id = dbPathService.GetFileId(fileName);
        return new JsonDbRecord
        {
            Id = $"{id}:{key}",
            FileName = id,
            Key = key,
            JsonValue = JsonSerializer.Serialize(value)
        };
    }

    /// <summary>
    /// Same id layout as the generic overload, but jsonValue is stored exactly as given, with no
    /// serializing or checking.
    /// </summary>
    public JsonDbRecord CreateJsonRecord(string fileName, string key, string jsonValue)
    {
        var id = dbPathService.GetFileId(fileName);
        return new JsonDbRecord
        {
            Id = $"{id}:{key}",
            FileName = id,
            Key = key,
            JsonValue = jsonValue
        };
    }

    public IReadOnlyCollection<ActivityReferenceDbRecord> CreateActivityReferenceDbRecords(
        ParseJobResult parseJobResult)
    {
        // Unlike the other reference methods, there is no early return here. A null WalkerResult
        // or an empty list becomes an empty collection, and that still goes to the chunker
        // together with the file id.
        var activityReferences = parseJobResult.WalkerResult?.ActivityReferences ?? [];
        var id = dbPathService.GetFileId(parseJobResult.FileName);
        return DatabaseRecordChunkUtils.CreateSizeAwareChunks(id, activityReferences, items =>
            new ActivityReferenceDbRecord {InvokerFileName = id, References = items.ToList()});
    }

    public IReadOnlyCollection<VariableReferenceDbRecord> CreateVariableReferenceDbRecords(
        ParseJobResult parseJobResult)
    {
        var variableReferences = parseJobResult.WalkerResult?.VariableReferences;
        // A missing or empty list returns an empty collection before the path service is ever
        // called.
        if (variableReferences is null || variableReferences.Count == 0)
            return [];

        var id = dbPathService.GetFileId(parseJobResult.FileName);
        return DatabaseRecordChunkUtils.CreateSizeAwareChunks(id, variableReferences, items =>
            new VariableReferenceDbRecord {InvokerFileName = id, References = items.ToList()});
    }

    public DetectChangesDbRecord CreateDetectChangesRecord(DetectChangesResult result)
    {
        var record = new DetectChangesDbRecord();
        // FileName is assigned after CopyFrom, so the file id replaces whatever the copy put
        // there.
        record.CopyFrom(result);
        record.FileName = dbPathService.GetFileId(result.FileName);
        return record;
    }

    public FileHashDbRecord CreateFileHashRecord(FileHashResult result)
    {
        var record = new FileHashDbRecord();
        record.CopyFrom(result);
        record.FileName = dbPathService.GetFileId(result.FileName);
        return record;
    }

    public IReadOnlyCollection<FileReferenceDbRecord> CreateFileReferenceDbRecords(ParseJobResult parseJobResult)
    {
        var fileReferences = parseJobResult.WalkerResult?.FileReferences;
        if (fileReferences is null || fileReferences.Count == 0)
            return [];

        var id = dbPathService.GetFileId(parseJobResult.FileName);
        return DatabaseRecordChunkUtils.CreateSizeAwareChunks(id, fileReferences, items =>
            new FileReferenceDbRecord {InvokerFileName = id, References = items.ToList()});
    }

    public MetadataDbRecord CreateMetadataRecord(string environmentSignature)
    {
        return new MetadataDbRecord {EnvironmentSignature = environmentSignature};
    }

    public IReadOnlyCollection<ObjectReferenceDbRecord> CreateObjectReferenceDbRecords(ParseJobResult parseJobResult)
    {
        var objectReferences = parseJobResult.WalkerResult?.ObjectReferences;
        if (objectReferences is null || objectReferences.Count == 0)
            return [];

        var id = dbPathService.GetFileId(parseJobResult.FileName);
        return DatabaseRecordChunkUtils.CreateSizeAwareChunks(id, objectReferences, items =>
            new ObjectReferenceDbRecord {InvokerFileName = id, References = items.ToList()});
    }

    public WorkflowDbRecord CreateWorkflowRecord(ParseJobResult parseJobResult)
    {
        var record = new WorkflowDbRecord();
        record.CopyFrom(parseJobResult);
        // This converts the FileName that CopyFrom just copied from the parse result, so it
        // depends on CopyFrom having run first.
        record.FileName = dbPathService.GetFileId(record.FileName);

        if (parseJobResult.WorkflowModel is not null)
        {
            // The model is only converted when it is present; if it is null, WorkflowModel is left
            // untouched.
            record.WorkflowModel = BinaryZipValueFactory.Create(parseJobResult.WorkflowModel);
        }

        return record;
    }

    public IReadOnlyCollection<PackageBindingReferenceDbRecord> CreatePackageBindingReferenceDbRecords(ParseJobResult parseJobResult)
    {
        var packageBindingReferences = parseJobResult.WalkerResult?.PackageBindingReferences;
        if (packageBindingReferences is null || packageBindingReferences.Count == 0)
            return [];

        var id = dbPathService.GetFileId(parseJobResult.FileName);

        // Only the values of the binding collection are chunked, and its keys are dropped.
        var list = packageBindingReferences.Values.ToList();

        return DatabaseRecordChunkUtils.CreateSizeAwareChunks(id, list, items =>
            new PackageBindingReferenceDbRecord {InvokerFileName = id, References = items.ToList()});
    }

    public TriggerReferenceDbRecord? CreateTriggerReferenceDbRecord(ParseJobResult parseJobResult)
    {
        var triggerModel = parseJobResult.WorkflowModel?.TriggerModel;

        // Returns null when there is no trigger model, or when Local, Start and Integration are
        // all null. If any one of them is set, the whole model is stored as a one-item list.
        if (triggerModel is null ||
            (triggerModel.Local is null && triggerModel.Start is null && triggerModel.Integration is null))
            return null;

        return new TriggerReferenceDbRecord
        {
            InvokerFileName = dbPathService.GetFileId(parseJobResult.FileName),
            TriggerModels = [triggerModel]
        };
    }

    public IReadOnlyCollection<JsonDbRecord> CreateStorageReferenceRecords(ParseJobResult parseJobResult)
    {
        var storageReferences = parseJobResult.WalkerResult?.StorageReferences;
        if (storageReferences is null || storageReferences.Count == 0)
            return [];

        var id = dbPathService.GetFileId(parseJobResult.FileName);
        // References whose StorageId is null or whitespace are skipped, so a non-empty input can
        // still return an empty list.
        var records = new List<JsonDbRecord>();

        // Group by StorageId and create a json document for each one
        foreach (var group in storageReferences
                     .Where(r => !string.IsNullOrWhiteSpace(r.StorageId))
                     .GroupBy(r => r.StorageId!))
        {
            var storageId = group.Key;
            var usages = group.Select(r => new StorageUsageInfo
            {
                VariableName = r.VariableName,
                ActivityId = r.ActivityId,
                ActivityDisplayName = r.ActivityDisplayName
            }).ToList();

            // For file id "abc" and storage "s1", Id is "abc:storage:s1" and Key is "storage:s1".
            // BucketName is taken from the first reference in the group, and other bucket names in
            // that group are ignored.
            var record = new JsonDbRecord
            {
                Id = $"{id}:storage:{storageId}",
                FileName = id,
                Key = $"storage:{storageId}",
                JsonValue = JsonSerializer.Serialize(new StorageReferencePayload
                {
                    BucketName = group.First().BucketName,
                    Usages = usages
                })
            };

            records.Add(record);
        }

        return records;
    }

    /// <summary>
    /// These private shapes are only serialized into JsonValue, so their property names become the
    /// JSON field names under the default options.
    /// </summary>
    private sealed class StorageReferencePayload
    {
        public string? BucketName { get; set; }
        public List<StorageUsageInfo>? Usages { get; set; }
    }

    private sealed class StorageUsageInfo
    {
        public string? VariableName { get; set; }
        public string? ActivityId { get; set; }
        public string? ActivityDisplayName { get; set; }
    }
}

/*
 * Turns job results into database records. Most methods take one ParseJobResult and return the
 * records of one kind for that parsed file. Hash, change-detection and metadata records come from
 * their own inputs.
 */
using UiPath.Studio.DataBaseServer.DataAccess.Models;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

namespace UiPath.Studio.DataBaseServer.Services;

/// <summary>Builds the database records of parse results, keyed by file id.</summary>
public interface IDbRecordFactory
{
    /// <summary>
    /// The generic overload takes a value to store as JSON; the other takes text already in JSON
    /// form.
    /// </summary>
    JsonDbRecord CreateJsonRecord<T>(string fileName, string key, T value);

    JsonDbRecord CreateJsonRecord(string fileName, string key, string jsonValue);

    IReadOnlyCollection<ActivityReferenceDbRecord> CreateActivityReferenceDbRecords(ParseJobResult parseJobResult);

    IReadOnlyCollection<VariableReferenceDbRecord> CreateVariableReferenceDbRecords(ParseJobResult parseJobResult);

    DetectChangesDbRecord CreateDetectChangesRecord(DetectChangesResult result);

    FileHashDbRecord CreateFileHashRecord(FileHashResult result);

    IReadOnlyCollection<FileReferenceDbRecord> CreateFileReferenceDbRecords(ParseJobResult parseJobResult);

    MetadataDbRecord CreateMetadataRecord(string environmentSignature);

    IReadOnlyCollection<ObjectReferenceDbRecord> CreateObjectReferenceDbRecords(ParseJobResult parseJobResult);

    WorkflowDbRecord CreateWorkflowRecord(ParseJobResult parseJobResult);

    IReadOnlyCollection<PackageBindingReferenceDbRecord> CreatePackageBindingReferenceDbRecords(ParseJobResult parseJobResult);

    /// <summary>
    /// Nullable: a parsed file may yield no trigger reference record.
    /// </summary>
    TriggerReferenceDbRecord? CreateTriggerReferenceDbRecord(ParseJobResult parseJobResult);

    IReadOnlyCollection<JsonDbRecord> CreateStorageReferenceRecords(ParseJobResult parseJobResult);
}

/*
 * Gathers the nested Factory type of each job into one place, so whoever starts jobs depends on
 * this interface alone rather than on nineteen separate factories. Each property's type is
 * declared inside the job class it creates.
 */
namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

/// <summary>The factories of every job the runner starts.</summary>
public interface IJobFactory
{
    /// <summary>
    /// There are nineteen factories in all. Adding a job type means adding its factory property
    /// here and supplying it in every implementer.
    /// </summary>
    DetectChangesJob.Factory DetectChangesJobFactory { get; }
    DummyQueryJob.Factory DummyQueryJobFactory { get; }
    InitJob.Factory InitJobFactory { get; }
    ParseJob.Factory ParseJobFactory { get; }
    QueryFileReferencesJob.Factory QueryFileReferencesJobFactory { get; }
    QueryReferencedFilesJob.Factory QueryReferencedFilesJobFactory { get; }
    QueryObjectReferencesJob.Factory QueryObjectReferencesJobFactory { get; }
    QuerySyncObjectsJob.Factory QuerySyncObjectsJobFactory { get; }
    SearchWorkflowContentJob.Factory SearchWorkflowContentJobFactory { get; }
    QueryWorkflowModelJob.Factory QueryWorkflowModelJobFactory { get; }
    QueryTriggerModelJob.Factory QueryTriggerModelJobFactory { get; }
    WriteJob.Factory WriteJobFactory { get; }
    QueryActivityReferencesJob.Factory QueryActivityReferencesJobFactory { get; }
    QueryVariableReferencesJob.Factory QueryVariableReferencesJobFactory { get; }
    QueryPackageBindingReferencesJob.Factory QueryPackageBindingReferencesJobFactory { get; }
    QueryJsonRecordJob.Factory QueryJsonRecordJobFactory { get; }
    FileHashJob.Factory FileHashJobFactory { get; }
    HashWriteJob.Factory HashWriteJobFactory { get; }
    QueryFileHashJob.Factory QueryFileHashJobFactory { get; }
}

/*
 * Holds one factory delegate for each kind of job and exposes it as a get-only property, so
 * callers can create any job through this single object. It has no logic of its own: the
 * constructor receives every delegate and stores it, and nothing changes after construction. Each
 * delegate's own signature decides what runtime input its job needs, such as a job context, query
 * arguments or the results of an earlier job.
 */
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class JobFactory : IJobFactory
{
    /// <summary>
    /// Each parameter is stored exactly as given, with no null check, so a null delegate only shows
    /// up when the matching property is used to create a job.
    /// </summary>
    public JobFactory(InitJob.Factory initJobFactory,
        ParseJob.Factory parseJobFactory,
        DetectChangesJob.Factory detectChangesJobFactory,
        WriteJob.Factory writeJobFactory,
        DummyQueryJob.Factory queryJobFactory,
        QueryWorkflowModelJob.Factory queryWorkflowModelJobFactory,
        QueryTriggerModelJob.Factory queryTriggerModelJobFactory,
        QueryFileReferencesJob.Factory queryFileReferencesJobFactory,
        QueryReferencedFilesJob.Factory queryReferencedFilesJobFactory,
        QueryObjectReferencesJob.Factory queryObjectReferencesJobFactory,
        QuerySyncObjectsJob.Factory querySyncObjectsJobFactory,
        SearchWorkflowContentJob.Factory searchWorkflowContentJobFactory,
        QueryActivityReferencesJob.Factory queryActivityReferencesJobFactory,
        QueryVariableReferencesJob.Factory queryVariableReferencesJobFactory,
        QueryPackageBindingReferencesJob.Factory queryPackageBindingReferencesJobFactory,
        QueryJsonRecordJob.Factory queryJsonRecordJobFactory,
        FileHashJob.Factory fileHashJobFactory,
        HashWriteJob.Factory hashWriteJobFactory,
        QueryFileHashJob.Factory queryFileHashJobFactory)
    {
        InitJobFactory = initJobFactory;
        ParseJobFactory = parseJobFactory;
        DetectChangesJobFactory = detectChangesJobFactory;
        WriteJobFactory = writeJobFactory;
        // The parameter is named queryJobFactory but backs DummyQueryJobFactory, so anything that
        // matches constructor parameters by name must use the former name.
        DummyQueryJobFactory = queryJobFactory;
        QueryWorkflowModelJobFactory = queryWorkflowModelJobFactory;
        QueryTriggerModelJobFactory = queryTriggerModelJobFactory;
        QueryFileReferencesJobFactory = queryFileReferencesJobFactory;
        QueryReferencedFilesJobFactory = queryReferencedFilesJobFactory;
        QueryObjectReferencesJobFactory = queryObjectReferencesJobFactory;
        QuerySyncObjectsJobFactory = querySyncObjectsJobFactory;
        SearchWorkflowContentJobFactory = searchWorkflowContentJobFactory;
        // The assignment order differs from the parameter order, but each parameter still goes to
        // its own property; order here has no effect.
        QueryVariableReferencesJobFactory = queryVariableReferencesJobFactory;
        QueryActivityReferencesJobFactory = queryActivityReferencesJobFactory;
        QueryPackageBindingReferencesJobFactory = queryPackageBindingReferencesJobFactory;
        QueryJsonRecordJobFactory = queryJsonRecordJobFactory;
        FileHashJobFactory = fileHashJobFactory;
        HashWriteJobFactory = hashWriteJobFactory;
        QueryFileHashJobFactory = queryFileHashJobFactory;
    }

    /// <summary>
    /// Adding a job kind means adding a constructor parameter, its assignment and a get-only
    /// property here, all with the same factory type.
    /// </summary>
    public DetectChangesJob.Factory DetectChangesJobFactory { get; }
    public DummyQueryJob.Factory DummyQueryJobFactory { get; }
    public InitJob.Factory InitJobFactory { get; }
    public ParseJob.Factory ParseJobFactory { get; }
    public QueryFileReferencesJob.Factory QueryFileReferencesJobFactory { get; }
    public QueryReferencedFilesJob.Factory QueryReferencedFilesJobFactory { get; }
    public QueryObjectReferencesJob.Factory QueryObjectReferencesJobFactory { get; }
    public QuerySyncObjectsJob.Factory QuerySyncObjectsJobFactory { get; }
    public SearchWorkflowContentJob.Factory SearchWorkflowContentJobFactory { get; }
    public QueryWorkflowModelJob.Factory QueryWorkflowModelJobFactory { get; }
    public QueryTriggerModelJob.Factory QueryTriggerModelJobFactory { get; }
    public WriteJob.Factory WriteJobFactory { get; }
    public QueryActivityReferencesJob.Factory QueryActivityReferencesJobFactory { get; }
    public QueryVariableReferencesJob.Factory QueryVariableReferencesJobFactory { get; }
    public QueryPackageBindingReferencesJob.Factory QueryPackageBindingReferencesJobFactory { get; }
    public QueryJsonRecordJob.Factory QueryJsonRecordJobFactory { get; }
    public FileHashJob.Factory FileHashJobFactory { get; }
    public HashWriteJob.Factory HashWriteJobFactory { get; }
    public QueryFileHashJob.Factory QueryFileHashJobFactory { get; }
}

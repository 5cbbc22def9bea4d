using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Analyzer.ModelImpl;
using UiPath.Workflow.Analyzer.Execution.Interfaces;

namespace UiPath.Studio.Analyzer.Execution;

/// <summary>
/// Hands the run's cancellation and job count to the runner, and configuration and run changes to the result cache.
/// Starting the analysis jobs comes with the analysis work (issue 11).
/// </summary>
internal sealed class JobStarter : IJobStarter
{
    private readonly IJobRunner _jobRunner;
    private readonly IExecutionResultsCache _executionResultsCache;

    public JobStarter(IJobRunner jobRunner, IExecutionResultsCache executionResultsCache)
    {
        _jobRunner = jobRunner;
        _executionResultsCache = executionResultsCache;
    }

    public CancellationToken CancellationToken => _jobRunner.CancellationToken;

    public Task<ProjectWorkflowsModel> StartWorkflowAnalyzeJobs(ProjectWorkItem projectWorkItem, Dictionary<string, ITicket> fileTickets, ProjectSummary projectSummary)
        => throw new NotSupportedException("Workflow analysis is not available in this build.");

    public void StartProjectAnalyzeJob(ITicket projectTicket, ProjectWorkItem projectWorkItem, ProjectSummary projectSummary, ProjectWorkflowsModel projectWorkflowsModel)
        => throw new NotSupportedException("Project analysis is not available in this build.");

    public void StartProjectDefinitionAnalyzeJob(ITicket projectTicket, ProjectWorkItem projectWorkItem, ProjectSummary projectSummary)
        => throw new NotSupportedException("Project definition analysis is not available in this build.");

    public void StartLightValidationJobs(ProjectWorkItem projectWorkItem, Dictionary<string, ITicket> fileTickets)
        => throw new NotSupportedException("Workflow validation is not available in this build.");

    public void SetNumberOfJobs(int numberOfJobs) => _jobRunner.SetNumberOfJobs(numberOfJobs);

    public void OnConfigurationChanged() => _executionResultsCache.OnConfigurationChanged();

    public void OnWorkCompleted() => _executionResultsCache.OnWorkCompleted();

    public void OnWorkCancelled()
    {
        _jobRunner.Reset();
        _executionResultsCache.OnWorkCancelled();
    }
}

using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Analyzer.Execution.Jobs;
using UiPath.Studio.Analyzer.ModelImpl;
using UiPath.Workflow.Analyzer.Execution.Interfaces;

namespace UiPath.Studio.Analyzer.Execution;

/// <summary>
/// Makes the first job of each file or project of a run and starts it; when a ticket's jobs are done it tells the
/// client the work item is completed. Hands configuration and run changes to the result cache.
/// </summary>
internal sealed class JobStarter : IJobStarter
{
    private readonly IJobRunner _jobRunner;
    private readonly IExecutionResultsCache _executionResultsCache;
    private readonly IWorkflowAnalyzerCallback _callback;
    private readonly AnalyzeProjectDefinitionJob.Factory _projectDefinitionJobFactory;
    private readonly LightValidationJob.Factory _lightValidationJobFactory;

    public JobStarter(IJobRunner jobRunner, IExecutionResultsCache executionResultsCache, IWorkflowAnalyzerCallback callback,
        AnalyzeProjectDefinitionJob.Factory projectDefinitionJobFactory, LightValidationJob.Factory lightValidationJobFactory)
    {
        _jobRunner = jobRunner;
        _executionResultsCache = executionResultsCache;
        _callback = callback;
        _projectDefinitionJobFactory = projectDefinitionJobFactory;
        _lightValidationJobFactory = lightValidationJobFactory;
    }

    public CancellationToken CancellationToken => _jobRunner.CancellationToken;

    public Task<ProjectWorkflowsModel> StartWorkflowAnalyzeJobs(ProjectWorkItem projectWorkItem, Dictionary<string, ITicket> fileTickets, ProjectSummary projectSummary)
        => throw new NotSupportedException("Workflow analysis is not available in this build.");

    public void StartProjectAnalyzeJob(ITicket projectTicket, ProjectWorkItem projectWorkItem, ProjectSummary projectSummary, ProjectWorkflowsModel projectWorkflowsModel)
        => throw new NotSupportedException("Project analysis is not available in this build.");

    public void StartProjectDefinitionAnalyzeJob(ITicket projectTicket, ProjectWorkItem projectWorkItem, ProjectSummary projectSummary)
        => Start(projectWorkItem, projectTicket, _projectDefinitionJobFactory(projectTicket, projectSummary, _ => true));

    public void StartLightValidationJobs(ProjectWorkItem projectWorkItem, Dictionary<string, ITicket> fileTickets)
    {
        foreach (var file in projectWorkItem.Files.Where(f => f is not null))
        {
            var ticket = fileTickets[file.Path];
            Start(file, ticket, _lightValidationJobFactory(ticket, file.Path));
        }
    }

    public void SetNumberOfJobs(int numberOfJobs) => _jobRunner.SetNumberOfJobs(numberOfJobs);

    public void OnConfigurationChanged() => _executionResultsCache.OnConfigurationChanged();

    public void OnWorkCompleted() => _executionResultsCache.OnWorkCompleted();

    public void OnWorkCancelled()
    {
        _jobRunner.Reset();
        _executionResultsCache.OnWorkCancelled();
    }

    private void Start(WorkItem workItem, ITicket ticket, IProcessingJob job)
    {
        ticket.WaitAsync().ContinueWith(async _ =>
        {
            await _callback.JobCompleted(workItem);
            _jobRunner.DecrementNumberOfJobs();
        }, TaskScheduler.Default);
        _jobRunner.Start(job);
    }
}

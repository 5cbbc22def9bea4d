/*
 * Starts the analysis jobs of a project work item and reports each finished work item back to the
 * client. StartWorkflowAnalyzeJobs sends one database query for the models of all files. For each
 * file it then starts an error analysis, a full analysis or a replay of cached results, and it
 * returns the models it kept. StartProjectAnalyzeJob hands that returned model to the project job.
 * Every job goes through Start, which ties the job to its ticket: when the ticket's wait ends
 * without cancellation, the callback is told and the runner's job count, set through
 * SetNumberOfJobs, drops by one.
 */
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Analyzer.Execution.Jobs;
using UiPath.Studio.Analyzer.ModelImpl;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using WorkflowModel = UiPath.Studio.DataBaseServer.Shared.Models.Workflow.WorkflowModel;
using UiPath.Workflow.Analyzer.Execution.Interfaces;

namespace UiPath.Studio.Analyzer.Execution;

/// <summary>
/// Makes the first job of each file or project of a run and starts it; when a ticket's jobs are done it tells the
/// client the work item is completed. Workflow models come from the database server; a file whose model has the
/// hash of its last analysis replays the cached results. Hands configuration and run changes to the result cache.
/// </summary>
internal sealed class JobStarter : IJobStarter
{
    /// <summary>
    /// Runs the jobs; its job count is set by SetNumberOfJobs and lowered in Start once per ticket
    /// that finishes normally.
    /// </summary>
    private readonly IJobRunner _jobRunner;
    private readonly IExecutionResultsCache _executionResultsCache;
    private readonly IWorkflowAnalyzerCallback _callback;
    private readonly IDataBaseQueryService _dataBaseQueryService;
    private readonly AnalyzeWorkflowJob.Factory _workflowJobFactory;
    private readonly AnalyzeCachedWorkflowJob.Factory _cachedWorkflowJobFactory;
    private readonly AnalyzeProjectJob.Factory _projectJobFactory;
    private readonly AnalyzeProjectDefinitionJob.Factory _projectDefinitionJobFactory;
    private readonly LightValidationJob.Factory _lightValidationJobFactory;

    public JobStarter(IJobRunner jobRunner, IExecutionResultsCache executionResultsCache, IWorkflowAnalyzerCallback callback,
        IDataBaseQueryService dataBaseQueryService, AnalyzeWorkflowJob.Factory workflowJobFactory, AnalyzeCachedWorkflowJob.Factory cachedWorkflowJobFactory,
        AnalyzeProjectJob.Factory projectJobFactory, AnalyzeProjectDefinitionJob.Factory projectDefinitionJobFactory, LightValidationJob.Factory lightValidationJobFactory)
    {
        _jobRunner = jobRunner;
        _executionResultsCache = executionResultsCache;
        _callback = callback;
        _dataBaseQueryService = dataBaseQueryService;
        _workflowJobFactory = workflowJobFactory;
        _cachedWorkflowJobFactory = cachedWorkflowJobFactory;
        _projectJobFactory = projectJobFactory;
        _projectDefinitionJobFactory = projectDefinitionJobFactory;
        _lightValidationJobFactory = lightValidationJobFactory;
    }

    /// <summary>
    /// The runner's token, passed to the database model query in StartWorkflowAnalyzeJobs.
    /// </summary>
    public CancellationToken CancellationToken => _jobRunner.CancellationToken;

    public async Task<ProjectWorkflowsModel> StartWorkflowAnalyzeJobs(ProjectWorkItem projectWorkItem, Dictionary<string, ITicket> fileTickets, ProjectSummary projectSummary)
    {
        // Null entries are dropped before the query, and so never reach the ticket lookup below.
        var files = projectWorkItem.Files.Where(f => f is not null).ToList();
        // When the server returns a file twice, GroupBy with First keeps the first result for that
        // file name.
        var results = (await _dataBaseQueryService.Query<QueryWorkflowModelResult>(new QueryWorkflowModelArgs { Workflows = files.Select(f => f.Path).ToList() }, CancellationToken))
            .GroupBy(r => r.FileName).ToDictionary(g => g.Key, g => g.First());
        var workflows = new List<IWorkflowModel>();
        var workflowsWithErrors = new List<string>();
        foreach (var file in files)
        {
            // Every non-null file must have an entry in fileTickets; a missing one makes the
            // indexer throw KeyNotFoundException.
            var ticket = fileTickets[file.Path];
            // A file absent from the results is given an error result, so it takes the same path
            // as a file the server failed on.
            var result = results.GetValueOrDefault(file.Path) ?? new QueryWorkflowModelResult { FileName = file.Path, Error = $"The database server has no model of {file.Path}." };
            if (!string.IsNullOrEmpty(result.Error))
            {
                // Error files are listed in WorkflowsWithErrors, not in Workflows, and are
                // analysed with a null model.
                workflowsWithErrors.Add(file.Path);
                Start(file, ticket, _workflowJobFactory(ticket, result, _ => true, null));
                continue;
            }

            var workflowModel = result.WorkflowModel.Unwrap<WorkflowModel>();
            // The project summary is attached to the model before the model is kept or analysed.
            workflowModel.Project = projectSummary;
            workflows.Add(workflowModel);
            // A null FileHash is passed to NeedsUpdate as an empty array; when no update is
            // needed, the cached job is started instead of a full analysis.
            IProcessingJob job = _executionResultsCache.NeedsUpdate(file.Path, workflowModel.FileHash ?? [])
                ? _workflowJobFactory(ticket, result, _ => true, workflowModel)
                : _cachedWorkflowJobFactory(ticket, file.Path, _ => true);
            Start(file, ticket, job);
        }

        // CodeSourceFiles and SkippedWorkflows stay at their empty defaults.
        return new ProjectWorkflowsModel { Workflows = workflows, WorkflowsWithErrors = workflowsWithErrors };
    }

    public void StartProjectAnalyzeJob(ITicket projectTicket, ProjectWorkItem projectWorkItem, ProjectSummary projectSummary, ProjectWorkflowsModel projectWorkflowsModel)
    {
        var job = _projectJobFactory(projectTicket, projectSummary, _ => true);
        // The workflows model is set after the factory call and before Start, so the job has it
        // from its start.
        job.WorkflowsModel = projectWorkflowsModel;
        Start(projectWorkItem, projectTicket, job);
    }

    public void StartProjectDefinitionAnalyzeJob(ITicket projectTicket, ProjectWorkItem projectWorkItem, ProjectSummary projectSummary)
        => Start(projectWorkItem, projectTicket, _projectDefinitionJobFactory(projectTicket, projectSummary, _ => true));

    public void StartLightValidationJobs(ProjectWorkItem projectWorkItem, Dictionary<string, ITicket> fileTickets)
    {
        foreach (var file in projectWorkItem.Files.Where(f => f is not null))
        {
            // As in StartWorkflowAnalyzeJobs, a non-null file without an entry in fileTickets
            // throws.
            var ticket = fileTickets[file.Path];
            Start(file, ticket, _lightValidationJobFactory(ticket, file.Path));
        }
    }

    public void SetNumberOfJobs(int numberOfJobs) => _jobRunner.SetNumberOfJobs(numberOfJobs);

    public void OnConfigurationChanged() => _executionResultsCache.OnConfigurationChanged();

    public void OnWorkCompleted() => _executionResultsCache.OnWorkCompleted();

    public void OnWorkCancelled()
    {
        // The runner is reset before the cache is told the work was cancelled.
        _jobRunner.Reset();
        _executionResultsCache.OnWorkCancelled();
    }

    private void Start(WorkItem workItem, ITicket ticket, IProcessingJob job)
    {
        var cancellationToken = ticket.CancellationToken;
        // The continuation runs on the thread-pool scheduler; after a normal wait it reports the
        // work item done and only then lowers the runner's job count.
        ticket.WaitAsync().ContinueWith(async _ =>
        {
            // a cancelled run's tickets count in no later run
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            await _callback.JobCompleted(workItem);
            _jobRunner.DecrementNumberOfJobs();
        }, TaskScheduler.Default);
        // Start returns without waiting for the job or the ticket.
        _jobRunner.Start(job);
    }
}

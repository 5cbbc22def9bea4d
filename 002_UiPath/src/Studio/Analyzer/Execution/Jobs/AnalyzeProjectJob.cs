/*
 * Turns a project summary plus the already-collected workflow models into a batch of follow-up
 * jobs: project-definition rules, project rules, per-workflow counters and metadata inspections.
 * ExecuteInternal stops if any workflow failed to load. Otherwise it maps the summary and
 * WorkflowsModel into one project model and builds the job groups in a fixed order, checking the
 * ticket's cancellation token between groups. Counter jobs are kept in a dictionary keyed by
 * counter id, so one job per counter gathers every workflow it applies to, and ClearChildJobs
 * empties it. The jobs are not run here; they go back to the caller through
 * ExecutionResult.NextJobs.
 */
using System.Diagnostics;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;

namespace UiPath.Studio.Analyzer.Execution.Jobs;

internal sealed class AnalyzeProjectJob : JobBase
{
    /// <summary>
    /// Takes only the per-run arguments, matching the last three constructor parameters; the
    /// services and job factories come from the remaining parameters.
    /// </summary>
    public delegate AnalyzeProjectJob Factory(ITicket ticket, IProjectSummary projectSummary, Func<Studio.Activities.Api.Analyzer.Rules.AnalyzerInspector, bool> filter);
    private readonly IRuleConfigurationService _ruleConfigurationService;
    private readonly Func<ITicket, RuleJob<IProjectModel>> _projectRuleJobFactory;
    private readonly Func<ITicket, RuleJob<IProjectSummary>> _projectDefinitionJobFactory;
    private readonly Func<ITicket, CounterJob<IWorkflowModel>> _workflowCounterJobFactory;
    private readonly Func<ITicket, MetadataJob<IProjectModel>> _projectMetadataJobFactory;
    private readonly UiPath.Workflow.Analyzer.ModelImpl.IProjectModelMapper _projectModelMapper;
    /// <summary>
    /// Counter id to the single job for that counter; entries persist across executions until
    /// ClearChildJobs empties the dictionary.
    /// </summary>
    private readonly Dictionary<string, CounterJob<IWorkflowModel>> _workflowCounterJobs;
    private readonly IProjectSummary _projectSummary;
    private readonly Func<Studio.Activities.Api.Analyzer.Rules.AnalyzerInspector, bool> _filter;

    public AnalyzeProjectJob(IRuleConfigurationService ruleConfigurationService,
        Func<ITicket, RuleJob<IProjectModel>> projectRuleJobFactory,
        Func<ITicket, RuleJob<IProjectSummary>> projectDefinitionJobFactory,
        Func<ITicket, CounterJob<IWorkflowModel>> workflowCounterJobFactory,
        Func<ITicket, MetadataJob<IProjectModel>> projectMetadataJobFactory,
        UiPath.Workflow.Analyzer.ModelImpl.IProjectModelMapper projectModelMapper,
        ITicket ticket,
        IProjectSummary projectSummary,
        Func<Studio.Activities.Api.Analyzer.Rules.AnalyzerInspector, bool> filter = null) : base(ticket)
    {
        _ruleConfigurationService = ruleConfigurationService;
        _projectRuleJobFactory = projectRuleJobFactory;
        _projectDefinitionJobFactory = projectDefinitionJobFactory;
        _workflowCounterJobFactory = workflowCounterJobFactory;
        _projectMetadataJobFactory = projectMetadataJobFactory;
        _projectModelMapper = projectModelMapper;
        _projectSummary = projectSummary;
        // A null filter becomes accept-all, so every active rule and metadata item passes;
        // counters are never filtered.
        _filter = filter ?? (_ => true);

        _workflowCounterJobs = new Dictionary<string, CounterJob<IWorkflowModel>>();
    }

    /// <summary>
    /// Set by the caller before execution; a null value passes the error check below and is handed
    /// to the mapper as is.
    /// </summary>
    public ProjectWorkflowsModel WorkflowsModel { get; set; }

    public override void ClearChildJobs()
    {
        _workflowCounterJobs.Clear();
    }

    protected override ExecutionResult ExecuteInternal()
    {
        var executionResult = new ExecutionResult
        {
            HasErrors = false,
            AffectedJob = this,
            ErrorLevel = TraceLevel.Off
        };

        if (IsCancellationRequested())
        {
            return ExecutionResult.Cancelled();
        }

	// Null-conditional checks make a null model or a null error list count as "no errors"; any
	// failed workflow stops project analysis with a localized error instead of analysing a partial
	// model.
	if (WorkflowsModel?.WorkflowsWithErrors?.Any() == true)
	{
	    return ExecutionResult.Error(this, Studio.Analyzer.LocalizationResources.strings.ProjectAnalyze_WorkflowsWithError);
	}

        // Only cancellation is handled here; any other exception from mapping or job creation
        // reaches JobBase.Execute, which turns it into an error result.
        try
        {
            var projectModel = _projectModelMapper.Map(_projectSummary, WorkflowsModel);
            var processingJobs = CreateProjectAnalysisJobs(projectModel);
            executionResult.NextJobs = processingJobs.ToList();
        }
        catch (OperationCanceledException)
        {
            executionResult = ExecutionResult.Cancelled();
        }

        return executionResult;
    }

    /// <summary>
    /// In the first call T is inferred as IProjectSummary from the factory type, so the same model
    /// is queried for summary-level rules; the second call uses IProjectModel.
    /// </summary>
    private IEnumerable<IProcessingJob> CreateProjectAnalysisJobs(IProjectModel projectModel)
    {
        var processingJobs = new List<IProcessingJob>();
        Ticket.CancellationToken.ThrowIfCancellationRequested();
        CreateRuleJobs(projectModel, _projectDefinitionJobFactory, processingJobs);
        Ticket.CancellationToken.ThrowIfCancellationRequested();
        CreateRuleJobs(projectModel, _projectRuleJobFactory, processingJobs);
        Ticket.CancellationToken.ThrowIfCancellationRequested();
        CreateCounterJobs(projectModel, processingJobs);
        Ticket.CancellationToken.ThrowIfCancellationRequested();
        CreateMetadataJobs(projectModel, processingJobs);

        return processingJobs;
    }

    private void CreateCounterJobs(IProjectModel projectModel, List<IProcessingJob> processingJobs)
    {
        // With no workflows this returns before the final loop, so counter jobs left in the
        // dictionary from an earlier run are not queued either.
        if (projectModel.Workflows == null || projectModel.Workflows.Count == 0)
        {
            return;
        }

        foreach (var workflow in projectModel.Workflows)
        {
            // Example: counter A active for workflows W1 and W2 and counter B only for W1 gives
            // two jobs, A inspecting [W1, W2] and B inspecting [W1].
            foreach (var counter in _ruleConfigurationService.GetActiveCounters(workflow))
            {
                if (!_workflowCounterJobs.ContainsKey(counter.Id))
                {
                    var counterJob = _workflowCounterJobFactory(Ticket);
                    counterJob.Counter = counter;
                    counterJob.InspectionObjects.Add(workflow);
                    // A counter job can span several workflows, so it reports against the project
                    // file rather than a workflow file.
                    counterJob.FileName = projectModel.ProjectFilePath;
                    _workflowCounterJobs.Add(counter.Id, counterJob);
                }
                else
                {
                    _workflowCounterJobs[counter.Id].InspectionObjects.Add(workflow);
                }
            }
        }
        // Queues every dictionary entry, including any kept from an earlier execution that was not
        // cleared.
        foreach (var counterJob in _workflowCounterJobs)
        {
            processingJobs.Add(counterJob.Value);
        }
    }

    private void CreateRuleJobs<T>(T projectModel, Func<ITicket, RuleJob<T>> factory,
        List<IProcessingJob> processingJobs) where T : IProjectSummary
    {
        foreach (var rule in _ruleConfigurationService.GetActiveRules(projectModel).Where(r => _filter(r)))
        {
            var ruleJob = factory(Ticket);
            ruleJob.Rule = rule;
            ruleJob.InspectionObject = projectModel;
            // Rule results for the project are attributed to the project file path.
            ruleJob.FileName = projectModel.ProjectFilePath;
           
            processingJobs.Add(ruleJob);
        }
    }

    private void CreateMetadataJobs(IProjectModel projectModel,
        List<IProcessingJob> processingJobs) 
    {
        // Metadata uses the same filter as rules; each active item gets its own job over the whole
        // project model.
        foreach (var metadata in _ruleConfigurationService.GetActiveMetadata(projectModel).Where(r => _filter(r)))
        {
            var metadataJob = _projectMetadataJobFactory(Ticket);
            metadataJob.Metadata = metadata;
            metadataJob.InspectionObject = projectModel;
            metadataJob.FileName = projectModel.ProjectFilePath;

            processingJobs.Add(metadataJob);
        }
    }
}

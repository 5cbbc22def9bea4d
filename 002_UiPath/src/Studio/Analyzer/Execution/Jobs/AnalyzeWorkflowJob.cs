/*
 * Expands one parsed workflow into rule and counter jobs. A parser error ends the job at once.
 * Otherwise it uses the supplied model or unwraps the parser's model and creates workflow-level
 * rule jobs. It then walks the activity tree depth-first from the root. Each activity gets rule
 * jobs, each state of a state machine gets variable-container rule jobs, and activities are
 * grouped per counter id so one counter job receives all activities it applies to. Counter jobs
 * are queued only after the whole walk, and ClearChildJobs empties the counter dictionary.
 */
using System.Diagnostics;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

namespace UiPath.Studio.Analyzer.Execution.Jobs;

internal class AnalyzeWorkflowJob : JobBase
{
    public delegate AnalyzeWorkflowJob Factory(ITicket ticket,
        QueryWorkflowModelResult parserResult,
        Func<Studio.Activities.Api.Analyzer.Rules.Rule, bool> filter,
        IWorkflowModel workflowModel);
    private readonly IRuleConfigurationService _ruleConfigurationService;
    private readonly Func<ITicket, RuleJob<IWorkflowModel>> _workflowRuleJobFactory;
    private readonly Func<ITicket, RuleJob<IActivityModel>> _activityRuleJobFactory;
    private readonly Func<ITicket, RuleJob<IVariableContainer>> _variableContainerRuleJobFactory;
    private readonly Func<ITicket, CounterJob<IActivityModel>> _activityCounterJobFactory;
    /// <summary>
    /// Shared by every level of the recursive walk; counter id to the one job collecting matching
    /// activities.
    /// </summary>
    private readonly Dictionary<string, CounterJob<IActivityModel>> _activityCounterJobs;
    private readonly QueryWorkflowModelResult _parserResult;
    private readonly Func<Studio.Activities.Api.Analyzer.Rules.Rule, bool> _filter;
    /// <summary>
    /// Optional prebuilt model; when null, the model inside the parser result is used.
    /// </summary>
    private IWorkflowModel _workflowModel;


    public AnalyzeWorkflowJob(IRuleConfigurationService ruleConfigurationService,
        Func<ITicket, RuleJob<IWorkflowModel>> workflowRuleJobFactory,
        Func<ITicket, RuleJob<IActivityModel>> activityRuleJobFactory,
        Func<ITicket, CounterJob<IActivityModel>> activityCounterJobFactory,
        Func<ITicket, RuleJob<IVariableContainer>> variableContainerRuleJobFactory,
        ITicket ticket,
        QueryWorkflowModelResult parserResult,
        Func<Studio.Activities.Api.Analyzer.Rules.Rule, bool> filter = null,
        IWorkflowModel workflowModel = null)
        : base(ticket)
    {
        _ruleConfigurationService = ruleConfigurationService;
        _workflowRuleJobFactory = workflowRuleJobFactory;
        _activityRuleJobFactory = activityRuleJobFactory;
        _activityCounterJobFactory = activityCounterJobFactory;
        _variableContainerRuleJobFactory = variableContainerRuleJobFactory;
        _activityCounterJobs = new Dictionary<string, CounterJob<IActivityModel>>();
        _parserResult = parserResult;
        _filter = filter ?? (_ => true);
        // Fixed at construction from the parser result; every child job reports against this file
        // name.
        FileName = _parserResult.FileName;
        _workflowModel = workflowModel;
    }

    public override void ClearChildJobs()
    {
        _activityCounterJobs.Clear();
    }

    public string FileName { get; }

    protected override ExecutionResult ExecuteInternal()
    {
        var result = new ExecutionResult
        {
            HasErrors = false,
            AffectedJob = this,
            ErrorLevel = TraceLevel.Off
        };
        // Checked before cancellation: a parser error yields an error-level result carrying only
        // the parser message and no child jobs.
        if (!string.IsNullOrEmpty(_parserResult.Error))
        {
            result.HasErrors = true;
            result.Messages = new[] { _parserResult.Error };
            result.ErrorLevel = TraceLevel.Error;
            return result;
        }

        if (IsCancellationRequested())
        {
            return ExecutionResult.Cancelled();
        }

        try
        {
            // Unwraps to the concrete WorkflowModel type.
            var workflowModel = _workflowModel ?? _parserResult.WorkflowModel.Unwrap<WorkflowModel>();

            var jobWorkflowAnalysis = CreateWorkflowAnalysisJobs(workflowModel);

            var list = new List<IProcessingJob>();

            // Without a root only workflow-level rule jobs are produced; counter jobs are skipped
            // too, since they are queued inside CreateActivityAnalysisJobs.
            if(workflowModel.Root != null)
                CreateActivityAnalysisJobs(workflowModel.Root, list);

            // Union keeps workflow-level jobs first and drops only items equal under the default
            // equality comparer.
            var nextJobs = jobWorkflowAnalysis.Union(list).ToList();

            result.NextJobs = nextJobs;
        }
        catch (OperationCanceledException)
        {
            result = ExecutionResult.Cancelled();
        }

        return result;
    }

    private IEnumerable<IProcessingJob> CreateWorkflowAnalysisJobs(IWorkflowModel workflowModel)
    {
        var processingJobs = new List<IProcessingJob>();

        foreach (var rule in _ruleConfigurationService.GetActiveRules(workflowModel).Where(r => _filter(r)))
        {
            var ruleJob = _workflowRuleJobFactory(Ticket);
            ruleJob.Rule = rule;
            ruleJob.InspectionObject = workflowModel;
            ruleJob.FileName = FileName;
            processingJobs.Add(ruleJob);
        }

        return processingJobs;
    }

    private void CreateActivityAnalysisJobs(IActivityModel activityModel,
        List<IProcessingJob> processingJobs)
    {
        // Counters are queued after the full walk so each counter job already holds every matching
        // activity.
        CreateActivityAnalysisJobsRecursively(activityModel, processingJobs);

        foreach (var counterJob in _activityCounterJobs)
        {
            processingJobs.Add(counterJob.Value);
        }
    }

    /// <summary>
    /// Pre-order per node: activity rules, then state-machine state rules, then counter grouping,
    /// then children; recursion depth equals the tree's nesting depth.
    /// </summary>
    private void CreateActivityAnalysisJobsRecursively(IActivityModel activityModel,
    List<IProcessingJob> processingJobs)
    {
        // Cancellation throws out of the recursion and is caught in ExecuteInternal, discarding
        // the partly built job list.
        Ticket.CancellationToken.ThrowIfCancellationRequested();
        foreach (var rule in _ruleConfigurationService.GetActiveRules(activityModel).Where(r => _filter(r)))
        {
            var ruleJob = _activityRuleJobFactory(Ticket);
            ruleJob.Rule = rule;
            ruleJob.InspectionObject = activityModel;
            ruleJob.FileName = FileName;
            processingJobs.Add(ruleJob);
        }

        // Each state of a state machine is inspected as a variable container with its own filtered
        // rule set.
        if (activityModel is IStateMachineModel stateMachine)
        {
            foreach (var state in stateMachine.States)
            {
                foreach (var varRule in _ruleConfigurationService.GetActiveRules<IVariableContainer>(state).Where(r => _filter(r)))
                {
                    var varRuleJob = _variableContainerRuleJobFactory(Ticket);
                    varRuleJob.Rule = varRule;
                    varRuleJob.InspectionObject = state;
                    varRuleJob.FileName = FileName;
                    processingJobs.Add(varRuleJob);
                }
            }
        }
        Ticket.CancellationToken.ThrowIfCancellationRequested();
        // Example: counter C active on the root and on two nested activities gives one job whose
        // InspectionObjects hold those three activities in visit order.
        foreach (var counter in _ruleConfigurationService.GetActiveCounters(activityModel))
        {
            if (!_activityCounterJobs.ContainsKey(counter.Id))
            {
                var counterJob = _activityCounterJobFactory(Ticket);
                counterJob.Counter = counter;
                counterJob.InspectionObjects.Add(activityModel);
                // Counter results are attributed to the workflow file.
                counterJob.FileName = FileName;
                _activityCounterJobs.Add(counter.Id, counterJob);
            }
            else
            {
                _activityCounterJobs[counter.Id].InspectionObjects.Add(activityModel);
            }
        }

        Ticket.CancellationToken.ThrowIfCancellationRequested();
        // Children are visited after the current node's jobs, so parent rule jobs precede their
        // descendants' in the list.
        foreach (var child in activityModel.Children)
        {
            CreateActivityAnalysisJobsRecursively(child, processingJobs);
        }
    }
}

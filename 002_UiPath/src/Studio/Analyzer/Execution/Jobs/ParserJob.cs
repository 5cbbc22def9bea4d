/*
 * Turns one loaded workflow file into a batch of analysis jobs. ExecuteInternal parses LoadResult
 * with the injected parser and hands the resulting workflow model to the shared completion source.
 * If parsing reported errors, it stops there with an error result. Otherwise it creates one rule
 * job per active workflow rule, then walks the activity tree depth-first, creating one rule job
 * per active rule on each activity and one counter job per counter Id across the whole tree. These
 * jobs are returned as NextJobs, and a cancellation caught at any check yields a cancelled result
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Analyzer.Provider;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.Analyzer.Workflow.Interfaces;
using UiPath.Studio.Activities.Api.Analyzer.Rules;

namespace UiPath.Studio.Analyzer.Execution.Jobs
{
    using System.Threading.Tasks;
    using Models;

    internal class ParserJob : JobBase
    {
        private readonly IRuleConfigurationService _ruleConfigurationService;
        private readonly IParser _parser;

        private readonly Func<ITicket, RuleJob<IWorkflowModel>> _workflowRuleJobFactory;
        private readonly Func<ITicket, RuleJob<IActivityModel>> _activityRuleJobFactory;
        private readonly Func<ITicket, CounterJob<IActivityModel>> _activityCounterJobFactory;
        /// <summary>
        /// Keyed by counter Id, so each active counter gets a single job that collects every
        /// activity it applies to; it is filled during the tree walk and read afterwards to append
        /// the counter jobs.
        /// </summary>
        private Dictionary<string, CounterJob<IActivityModel>> _activityCounterJobs;

        private readonly IProjectSummary _projectSummary;
        /// <summary>
        /// Receives the parsed workflow model so other code awaiting it can continue; SetResult
        /// throws if the source is already completed, so only one parse per instance can deliver a
        /// model.
        /// </summary>
        private readonly TaskCompletionSource<IWorkflowModel> _parsingCompleted;

        public ParserJob(IRuleConfigurationService ruleConfigurationService,
            IParser parser,
            Func<ITicket, RuleJob<IWorkflowModel>> workflowRuleJobFactory,
            Func<ITicket, RuleJob<IActivityModel>> activityRuleJobFactory,
            Func<ITicket, CounterJob<IActivityModel>> activityCounterJobFactory,
            ITicket ticket,
            IProjectSummary projectSummary,
            TaskCompletionSource<IWorkflowModel> parsingCompleted)
            : base(ticket)
        {
            this._ruleConfigurationService = ruleConfigurationService;
            this._workflowRuleJobFactory = workflowRuleJobFactory;
            this._activityRuleJobFactory = activityRuleJobFactory;
            this._activityCounterJobFactory = activityCounterJobFactory;
            this._parser = parser;
            this._activityCounterJobs = new Dictionary<string, CounterJob<IActivityModel>>();
            this._projectSummary = projectSummary;
            this._parsingCompleted = parsingCompleted;
        }


        /// <summary>
        /// Must be set before execution, because it is passed to the parser and its FileName is
        /// copied onto every created job.
        /// </summary>
        public LoadFileResult LoadResult { get; set; }

        protected override ExecutionResult ExecuteInternal()
        {
            // Default outcome for a successful run: no errors and trace level Off, with NextJobs
            // filled in later.
            var executionResult = new ExecutionResult { HasErrors = false, AffectedJob = this, ErrorLevel = TraceLevel.Off };

            ParserResult parserResult;
            try
            {
                parserResult = this._parser.Parse(this.LoadResult, this._projectSummary, this.Ticket.CancellationToken);
            }
            catch (System.OperationCanceledException)
            {
                // A cancelled parse returns here, before the completion source receives a model.
                return ExecutionResult.Cancelled();
            }

            // Set before the error check, so awaiters get the model even when the parser reported
            // errors.
            this._parsingCompleted.SetResult(parserResult.WorkflowModel);
            if (parserResult.HasErrors)
            {
                executionResult.HasErrors = true;
                executionResult.Messages = parserResult.Messages;
                executionResult.ErrorLevel = TraceLevel.Error;
                return executionResult;
            }

            if (this.IsCancellationRequested())
            {
                return ExecutionResult.Cancelled();
            }

            try
            {
                var workflowJobs = CreateWorkflowAnalysisJobs(parserResult.WorkflowModel);
                var activityJobs = new List<IProcessingJob>();

                // With no root activity, neither activity rule jobs nor counter jobs are created.
                if (parserResult.WorkflowModel.Root != null)
                {
                    CreateActivityAnalysisJobs(parserResult.WorkflowModel.Root, activityJobs);
                }

                // Workflow-level jobs come first, then activity jobs; Union also drops any entries
                // the default equality comparer treats as equal.
                var allAnalysisJobs = workflowJobs.Union(activityJobs).ToList();
                executionResult.NextJobs = allAnalysisJobs;

                Trace.WriteLine(string.Format(LocalizationResources.strings.ParserSuccessfull, executionResult.NextJobs.Count));
            }
            catch (OperationCanceledException)
            {
                // The ThrowIfCancellationRequested checks in the tree walk surface here and
                // replace any partially built job list with a cancelled result.
                executionResult = ExecutionResult.Cancelled();
            }

            return executionResult;
        }

        private IEnumerable<IProcessingJob> CreateWorkflowAnalysisJobs(IWorkflowModel workflowModel)
        {
            var workflowJobs = new List<IProcessingJob>();

            // One job per active rule, each inspecting the whole workflow model rather than a
            // single activity.
            var activeWorkflowRules = this._ruleConfigurationService.GetActiveRules(workflowModel);
            foreach (var workflowRule in activeWorkflowRules)
            {
                var parallelRuleJob = this._workflowRuleJobFactory(this.Ticket);
                parallelRuleJob.Rule = workflowRule;
                parallelRuleJob.InspectionObject = workflowModel;
                parallelRuleJob.FileName = this.LoadResult.FileName;
                workflowJobs.Add(parallelRuleJob);
            }
            return workflowJobs;
        }

        private void CreateActivityAnalysisJobs(IActivityModel activityModel, List<IProcessingJob> processingJobs)
        {
            // Counter jobs are appended only after the full walk, because each one's
            // InspectionObjects is complete only then; for example, a counter active on three
            // activities yields one job holding three objects, placed after all rule jobs.
            CreateActivityAnalysisJobsRecursively(activityModel, processingJobs);

            //add all created couter jobs to the list of jobs to return
            foreach (var counterJob in this._activityCounterJobs)
            {
                processingJobs.Add(counterJob.Value);
            }
        }

        private void CreateActivityAnalysisJobsRecursively(IActivityModel activityModel, List<IProcessingJob> processingJobs)
        {
            // Cancellation is checked before, between and after the rule and counter phases of
            // every node, so a deep tree stops promptly.
            this.Ticket.CancellationToken.ThrowIfCancellationRequested();
            var activeActivityRules = this._ruleConfigurationService.GetActiveRules(activityModel);
            foreach (var activityRule in activeActivityRules)
            {
                var parallelRuleJob = this._activityRuleJobFactory(this.Ticket);
                parallelRuleJob.Rule = activityRule;
                parallelRuleJob.InspectionObject = activityModel;
                parallelRuleJob.FileName = this.LoadResult.FileName;
                processingJobs.Add(parallelRuleJob);
            }
            this.Ticket.CancellationToken.ThrowIfCancellationRequested();

            var activeActivityCounters = this._ruleConfigurationService.GetActiveCounters(activityModel);
            foreach (var activityCounter in activeActivityCounters)
            {
                // The first activity seen for a counter Id creates its job; later activities with
                // the same Id are only added to that job's InspectionObjects.
                if (!this._activityCounterJobs.ContainsKey(activityCounter.Id)) //create new job
                {
                    var counterJob = this._activityCounterJobFactory(this.Ticket);
                    counterJob.Counter = activityCounter;
                    counterJob.InspectionObjects.Add(activityModel);
                    counterJob.FileName = this.LoadResult.FileName;
                    this._activityCounterJobs.Add(activityCounter.Id, counterJob);
                }
                else //update existing job
                {
                    this._activityCounterJobs[activityCounter.Id].InspectionObjects.Add(activityModel);
                }
            }
            this.Ticket.CancellationToken.ThrowIfCancellationRequested();

            // Children are visited after the current node, so rule jobs come out in pre-order,
            // depth-first order.
            foreach (var activity in activityModel.Children)
            {
                CreateActivityAnalysisJobsRecursively(activity, processingJobs);
            }
        }

        /// <summary>
        /// Builds a ParserJob from the three per-run constructor arguments; the other dependencies
        /// are not passed through this delegate.
        /// </summary>
        public delegate ParserJob Factory(ITicket ticket, IProjectSummary projectSummary, TaskCompletionSource<IWorkflowModel> parsingCompleted);
    }
}

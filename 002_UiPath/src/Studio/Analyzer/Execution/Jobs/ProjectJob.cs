/*
 * Builds a project-level model from the parsed workflows and the project summary, then fans out
 * into analysis jobs. It creates one rule job per active project rule and one counter job per
 * distinct active workflow counter. Entry point and exception handler workflows are found by
 * matching each workflow's RelativePath against the names in the summary. Counter jobs are grouped
 * by counter Id in a dictionary held on the instance, so a counter active in several workflows
 * becomes one job that inspects all of them. Cancellation is checked before the model is built and
 * again between creating rule jobs and counter jobs.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.Analyzer.Workflow.Interfaces;
using System.Diagnostics;
using UiPath.Studio.Analyzer.ModelImpl;
using UiPath.Studio.Analyzer.ModelImpl.Activity;

namespace UiPath.Studio.Analyzer.Execution.Jobs
{
    internal class ProjectJob : JobBase
    {
        private readonly IRuleConfigurationService _ruleConfigurationService;
        private readonly Func<ITicket, RuleJob<IProjectModel>> _projectRuleJobFactory;
        private readonly Func<ITicket, CounterJob<IWorkflowModel>> _workflowCounterJobFactory;
        /// <summary>
        /// Maps a counter Id to its single counter job. It is filled only by CreateCounterJobs.
        /// </summary>
        private readonly Dictionary<string, CounterJob<IWorkflowModel>> _workflowCounterJobs;
        private readonly IProjectSummary _projectSummary;
        public delegate ProjectJob Factory(ITicket ticket, IProjectSummary projectSummary);

        public ProjectJob(IRuleConfigurationService ruleConfigurationService, Func<ITicket, RuleJob<IProjectModel>> projectRuleJobFactory,
            Func<ITicket, CounterJob<IWorkflowModel>> workflowCounterJobFactory, ITicket ticket, IProjectSummary projectSummary) : base(ticket)
        {
            _ruleConfigurationService = ruleConfigurationService;
            _projectRuleJobFactory = projectRuleJobFactory;
            _workflowCounterJobFactory = workflowCounterJobFactory;
            _projectSummary = projectSummary;
            _workflowCounterJobs = new Dictionary<string, CounterJob<IWorkflowModel>>();
        }

        /// <summary>
        /// Must be set before execution. If it is null, EntryPoint and ExceptionHandlerWorkflow
        /// stay null and no counter jobs are made, but rule jobs are still created.
        /// </summary>
        public IWorkflowModel[] Workflows { get; set; }

        protected override ExecutionResult ExecuteInternal()
        {
            var result = new ExecutionResult { HasErrors = false, AffectedJob = this, ErrorLevel = TraceLevel.Off };

            // Checking here avoids building the model at all when cancellation has already been
            // requested.
            if (IsCancellationRequested())
            {
                return ExecutionResult.Cancelled();
            }

            // The try covers both building the model and creating the jobs, so
            // ThrowIfCancellationRequested inside CreateProjectAnalysisJobs becomes a cancelled
            // result. The FirstOrDefault lookups take the first workflow whose RelativePath equals
            // the summary name, or null if none matches. For example, with EntryPointName
            // "Main.xaml" and workflows "Other.xaml" and "Main.xaml", EntryPoint is the second
            // one.
            try
            {
                //ProjectModel
                var projectModel = new ProjectModel
                {
                    Workflows = Workflows,
                    //EntryPoint
                    EntryPoint = Workflows?.FirstOrDefault(a => a.RelativePath == _projectSummary.EntryPointName),
                    //ExceptionHandlerWorkflow
                    ExceptionHandlerWorkflow = Workflows?.FirstOrDefault(a => a.RelativePath == _projectSummary.ExceptionHandlerWorkflowName),
                    DisplayName = _projectSummary.DisplayName,
                    FileNames = _projectSummary.FileNames,
                    Dependencies = _projectSummary.Dependencies,
                    ProjectOutputType = _projectSummary.ProjectOutputType,
                    ProjectProfileType = _projectSummary.ProjectProfileType,
                    ExpressionLanguage = _projectSummary.ExpressionLanguage,
                    RequiresUserInteraction = _projectSummary.RequiresUserInteraction,
                    SupportsPersistence = _projectSummary.SupportsPersistence,
                    EntryPointName = _projectSummary.EntryPointName,
                    ProjectFilePath = _projectSummary.ProjectFilePath,
                    ExceptionHandlerWorkflowName = _projectSummary.ExceptionHandlerWorkflowName
                };
                // The created jobs become this job's successors. Rule jobs come first, then
                // counter jobs.
                var createdJobs = CreateProjectAnalysisJobs(projectModel);
                result.NextJobs = createdJobs.ToList();

                // Traces how many follow-up jobs were produced, using a localized format string.
                Trace.WriteLine(string.Format(LocalizationResources.strings.ParserSuccessfull, result.NextJobs.Count));
            }
            catch (OperationCanceledException)
            {
                result = ExecutionResult.Cancelled();
            }

            return result;
        }

        private IEnumerable<IProcessingJob> CreateProjectAnalysisJobs(IProjectModel projectModel)
        {
            Ticket.CancellationToken.ThrowIfCancellationRequested();

            var processingJobs = new List<IProcessingJob>();
            CreateRuleJobs(projectModel, processingJobs);
            // Checked between the two phases, so a cancellation requested while rule jobs are
            // being created stops the job before any counter job is built.
            Ticket.CancellationToken.ThrowIfCancellationRequested();
            CreateCounterJobs(projectModel, processingJobs);
            return processingJobs;
        }

        private void CreateCounterJobs(IProjectModel projectModel, List<IProcessingJob> processingJobs)
        {
            // A null or empty workflow list produces no counter jobs.
            if (projectModel.Workflows == null || projectModel.Workflows.Count == 0)
                return;

            foreach (var workflow in projectModel.Workflows)
            {
                // The first workflow that activates a counter Id creates its job, and later
                // workflows are appended to that job. For example, if counter "C1" is active in
                // A.xaml and B.xaml, one job is created with InspectionObjects [A, B].
                foreach (var counter in _ruleConfigurationService.GetActiveCounters(workflow))
                {
                    if (!_workflowCounterJobs.ContainsKey(counter.Id))
                    {
                        var job = _workflowCounterJobFactory(Ticket);
                        job.Counter = counter;
                        job.InspectionObjects.Add(workflow);
                        // The job is tagged with the project file path, not the path of the first
                        // workflow.
                        job.FileName = projectModel.ProjectFilePath;
                        _workflowCounterJobs.Add(counter.Id, job);
                    }
                    else
                    {
                        _workflowCounterJobs[counter.Id].InspectionObjects.Add(workflow);
                    }
                }
            }

            // Every entry in the dictionary is emitted, in the dictionary's enumeration order.
            foreach (var keyValuePair in _workflowCounterJobs)
            {
                processingJobs.Add(keyValuePair.Value);
            }
        }

        private void CreateRuleJobs(IProjectModel projectModel, List<IProcessingJob> processingJobs)
        {
            // Each active rule gets its own job, and every one of these jobs inspects the whole
            // project model.
            foreach (var rule in _ruleConfigurationService.GetActiveRules(projectModel))
            {
                var job = _projectRuleJobFactory(Ticket);
                job.Rule = rule;
                job.InspectionObject = projectModel;
                job.FileName = projectModel.ProjectFilePath;
                processingJobs.Add(job);
            }
        }
    }
}

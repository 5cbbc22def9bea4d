/*
 * Expands one project summary into one rule job per active summary rule. It asks the configuration
 * service for the rules active for this summary and keeps those passing the filter. For each kept
 * rule it builds a job from the factory and fills in the rule, the inspection object and the
 * project file path. The jobs are returned as NextJobs of an error-free result with Off severity.
 * Cancellation, whether noticed before or right after the expansion, returns a cancelled result
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Analyzer.Execution.Jobs;

internal sealed class AnalyzeProjectDefinitionJob : JobBase
{
    private readonly IRuleConfigurationService _ruleConfigurationService;
    private readonly Func<ITicket, RuleJob<IProjectSummary>> _projectSummaryRuleJobFactory;
    private readonly IProjectSummary _projectSummary;
    private readonly Func<Rule, bool> _filter;

    public AnalyzeProjectDefinitionJob(
        IRuleConfigurationService ruleConfigurationService,
        Func<ITicket, RuleJob<IProjectSummary>> projectSummaryRuleJobFactory,
        ITicket ticket,
        IProjectSummary projectSummary,
        Func<Rule, bool>? filter = null)
        : base(ticket)
    {
        this._ruleConfigurationService = ruleConfigurationService;
        this._projectSummaryRuleJobFactory = projectSummaryRuleJobFactory;
        this._projectSummary = projectSummary;
        // A null filter accepts every active rule.
        this._filter = filter ?? (_ => true);
    }

    protected override ExecutionResult ExecuteInternal()
    {
        var result = new ExecutionResult
        {
            HasErrors = false,
            AffectedJob = this,
            ErrorLevel = TraceLevel.Off,
        };
        // The result built above is discarded when cancellation was already requested.
        if (this.IsCancellationRequested())
        {
            return ExecutionResult.Cancelled();
        }

        try
        {
            var summaryJobs = new List<IProcessingJob>();
            foreach (var rule in this._ruleConfigurationService.GetActiveRules<IProjectSummary>(this._projectSummary)
                         .Where(r => this._filter(r)))
            {
                // The factory is called once per rule because each RuleJob carries exactly one
                // Rule.
                var job = this._projectSummaryRuleJobFactory(this.Ticket!);
                job.Rule = rule;
                job.InspectionObject = this._projectSummary;
                job.FileName = this._projectSummary.ProjectFilePath;
                summaryJobs.Add(job);
            }

            // The check runs after the whole list is built. A cancellation arriving during the
            // loop discards every job built so far, and the catch returns Cancelled.
            this.Ticket!.CancellationToken.ThrowIfCancellationRequested();
            result.NextJobs = summaryJobs;
        }
        catch (OperationCanceledException)
        {
            result = ExecutionResult.Cancelled();
        }

        return result;
    }

    public delegate AnalyzeProjectDefinitionJob Factory(ITicket ticket, IProjectSummary projectSummary, Func<Rule, bool> filter);
}

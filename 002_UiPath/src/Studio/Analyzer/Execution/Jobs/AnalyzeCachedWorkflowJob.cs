/*
 * Replays stored execution results for one workflow file instead of running its rules again.
 * Executing the job yields an empty, error-free result whose NextJobs hold one child job per
 * cached result that passes the filter. When a child runs, it simply returns its stored result
 * unchanged. A cancellation request before execution produces a cancelled result with no children.
 */
using System;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Workflow.Analyzer.Execution.Interfaces;

namespace UiPath.Studio.Analyzer.Execution.Jobs;

internal sealed class AnalyzeCachedWorkflowJob : JobBase
{
    private readonly IExecutionResultsCache _executionResultsCache;
    private readonly Func<ExecutionResult, bool> _filter;

    public AnalyzeCachedWorkflowJob(IExecutionResultsCache executionResultsCache, ITicket ticket, string fileName, Func<ExecutionResult, bool> filter)
        : base(ticket)
    {
        _executionResultsCache = executionResultsCache;
        _filter = filter;
        this.FileName = fileName;
    }

    public string FileName { get; }

    protected override ExecutionResult ExecuteInternal()
    {
        if (this.IsCancellationRequested())
        {
            return ExecutionResult.Cancelled();
        }

        // Off severity and no errors, so this job contributes no message of its own, only
        // children.
        var result = new ExecutionResult
        {
            HasErrors = false,
            AffectedJob = this,
            ErrorLevel = System.Diagnostics.TraceLevel.Off,
        };

        foreach (var cachedResult in _executionResultsCache.GetResults(this.FileName).Where(r => _filter(r)))
        {
            // Each child shares this job's ticket but gets its own fresh GUID as JobId.
            result.NextJobs.Add(new CachedWorkflowRuleJob(cachedResult, this.Ticket!));
        }

        return result;
    }

    /// <summary>
    /// A leaf job that holds a finished result. It has no child jobs, so ClearChildJobs has nothing
    /// to clear.
    /// </summary>
    private class CachedWorkflowRuleJob : IProcessingJob
    {
        private readonly ExecutionResult _executionResult;

        public CachedWorkflowRuleJob(ExecutionResult executionResult, ITicket ticket)
        {
            this._executionResult = executionResult;
            this.JobId = Guid.NewGuid().ToString();
            this.Ticket = ticket;
        }

        public string JobId { get; }

        public ITicket Ticket { get; }

        public void ClearChildJobs()
        {
        }

        public ExecutionResult Execute() => this._executionResult;
    }

    public delegate AnalyzeCachedWorkflowJob Factory(ITicket ticket, string fileName, Func<ExecutionResult, bool> filter);
}

using System.Diagnostics;
using UiPath.Analyzer.Shared;
using UiPath.Studio.Analyzer.Execution.Jobs;
using UiPath.Workflow.Analyzer.Execution.Interfaces;

namespace UiPath.Studio.Analyzer.Execution;

/// <summary>
/// Runs jobs a few at a time: each result is kept in the result cache, sent to the client as messages, and its next
/// jobs are run under the same ticket; a ticket completes when its last job has run. When the expected number of
/// file and project jobs have completed, the client is told the work is completed.
/// </summary>
internal sealed class JobRunner : IJobRunner
{
    private const int MaxConcurrency = 4;

    private readonly IExecutionResultsCache _executionResultsCache;
    private readonly IWorkflowAnalyzerCallback _callback;
    private readonly SemaphoreSlim _slots = new(MaxConcurrency, MaxConcurrency);
    private CancellationTokenSource _cancellationTokenSource = new();
    private int _expectedNumberOfJobs;
    private int _numberOfErrors;

    public JobRunner(IExecutionResultsCache executionResultsCache, IWorkflowAnalyzerCallback callback)
    {
        _executionResultsCache = executionResultsCache;
        _callback = callback;
    }

    public CancellationToken CancellationToken => _cancellationTokenSource.Token;

    public void Reset()
    {
        var previous = Interlocked.Exchange(ref _cancellationTokenSource, new CancellationTokenSource());
        previous.Cancel();
        previous.Dispose();
    }

    public void Start(params IProcessingJob[] jobs)
    {
        foreach (var job in jobs)
        {
            job.Ticket.Increment();
            _ = Task.Run(() => RunAsync(job));
        }
    }

    public void SetNumberOfJobs(int expectedNumberOfJobs)
    {
        _numberOfErrors = 0;
        _expectedNumberOfJobs = expectedNumberOfJobs;
    }

    public void DecrementNumberOfJobs()
    {
        if (Interlocked.Decrement(ref _expectedNumberOfJobs) == 0)
        {
            _callback.WorkCompleted(_numberOfErrors == 0);
        }
    }

    private async Task RunAsync(IProcessingJob job)
    {
        try
        {
            await _slots.WaitAsync();
            ExecutionResult result;
            try
            {
                result = job.Execute();
            }
            finally
            {
                _slots.Release();
            }

            // a workflow job's own result only counts when the file could not be analyzed: the file is then left out of the cache
            if (result.AffectedJob is not AnalyzeWorkflowJob || result.HasErrors)
            {
                _executionResultsCache.SaveResult(result);
            }

            if (!job.Ticket.CancellationToken.IsCancellationRequested)
            {
                Send(result);
                Start(result.NextJobs.ToArray());
            }
            job.ClearChildJobs();
        }
        catch (Exception e)
        {
            Trace.TraceError(e.ToString());
        }
        finally
        {
            if (job.Ticket.Decrement() == 0)
            {
                job.Ticket.Complete();
            }
        }
    }

    private void Send(ExecutionResult result)
    {
        var messages = result.ToAnalyzerMessage().ToList();
        if (messages.Any(m => m.ErrorSeverity == TraceLevel.Error))
        {
            Interlocked.Increment(ref _numberOfErrors);
        }

        var analyzerMessages = messages.OfType<AnalyzerMessage>().ToArray();
        if (analyzerMessages.Length > 0)
        {
            _callback.SendMessages(analyzerMessages);
        }

        var metadataMessages = messages.OfType<AnalyzerMetadataMessage>().ToArray();
        if (metadataMessages.Length > 0)
        {
            _callback.SendMetadataMessages(metadataMessages);
        }
    }
}

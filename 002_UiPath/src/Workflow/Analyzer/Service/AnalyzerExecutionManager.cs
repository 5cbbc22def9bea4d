/*
 * Starts analyzer jobs for a project and tracks them by ticket. Each analyze or validate call
 * clears the completion flag and creates one ticket per work item, writing the ticket id onto the
 * item. It then sets the expected job count and cancellation token and hands the work to the job
 * starter. The constructor registers the manager as a callback, so JobCompleted disposes finished
 * tickets and WorkCompleted sets the flag that CancelAll uses to choose between completion and
 * cancellation.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Analyzer.Execution;
using UiPath.Studio.Analyzer.Service;
using UiPath.Workflow.Analyzer.Execution.Interfaces;
using UiPath.Workflow.Analyzer.ModelImpl;

namespace UiPath.Workflow.Analyzer.Service;

internal sealed class AnalyzerExecutionManager : IAnalyzerExecutionManager, IWorkflowAnalyzerCallback
{
    /// <summary>
    /// Tickets issued and not yet completed, keyed by ticket id.
    /// </summary>
    private readonly ConcurrentDictionary<string, ITicket> _openTickets = new();
    private readonly ICallbackSink _callbackSink;
    private readonly Func<ITicket> _ticketFactory;
    private readonly IJobStarter _jobStarter;
    private readonly IProjectModelMapper _projectModelMapper;
    /// <summary>
    /// Set by WorkCompleted, cleared at the start of each run, and read by CancelAll.
    /// </summary>
    private bool _workCompleted;

    public AnalyzerExecutionManager(IProjectModelMapper projectModelMapper, IJobStarter jobStarter, ICallbackSink callbackSink, Func<ITicket> ticketFactory)
    {
        _projectModelMapper = projectModelMapper;
        _jobStarter = jobStarter;
        _callbackSink = callbackSink;
        _ticketFactory = ticketFactory;
        // Without this registration the manager would get no JobCompleted or WorkCompleted calls,
        // and tickets would stay open.
        _callbackSink.AddAnalyzerCallback(this);
    }

    public async Task<bool> AnalyzeFiles(ProjectWorkItem projectWorkItem)
    {
        _workCompleted = false;
        var fileTickets = GenerateTickets(projectWorkItem.Files);
        var projectSummary = _projectModelMapper.Map(projectWorkItem);
        // The job count equals the file count; for example, 4 files give 4 jobs.
        Prepare(projectWorkItem.Files.Length);
        return await Task.Run(async () =>
        {
            await _jobStarter.StartWorkflowAnalyzeJobs(projectWorkItem, fileTickets, projectSummary);
            return true;
        });
    }

    /// <summary>
    /// Analyzes every file and then the project itself. The project job needs the workflow models
    /// the file jobs return, so it starts only after those are awaited. The count is files plus
    /// one; for example, 4 files give 5.
    /// </summary>
    public async Task<bool> AnalyzeProject(ProjectWorkItem projectWorkItem)
    {
        _workCompleted = false;
        var fileTickets = GenerateTickets(projectWorkItem.Files);
        // A single project item gives a one-entry dictionary. A null item would give an empty one,
        // and First would then throw InvalidOperationException.
        var projectTicket = GenerateTickets(projectWorkItem).First();
        var projectSummary = _projectModelMapper.Map(projectWorkItem);
        return await Task.Run(async () =>
        {
            Prepare(projectWorkItem.Files.Length + 1);
            var projectWorkflowsModel = await _jobStarter.StartWorkflowAnalyzeJobs(projectWorkItem, fileTickets, projectSummary);
            _jobStarter.StartProjectAnalyzeJob(projectTicket.Value, projectWorkItem, projectSummary, projectWorkflowsModel);
            return true;
        });
    }

    /// <summary>
    /// Runs wholly on the caller's thread with a single job. Prepare runs before the ticket is
    /// created.
    /// </summary>
    public async Task<bool> AnalyzeProjectDefinition(ProjectWorkItem projectWorkItem)
    {
        _workCompleted = false;
        Prepare(1);
        var ticket = GenerateTickets(projectWorkItem).First();
        _jobStarter.StartProjectDefinitionAnalyzeJob(ticket.Value, projectWorkItem, _projectModelMapper.Map(projectWorkItem));
        return true;
    }

    /// <summary>
    /// Light validation needs no project summary, only one ticket and one job per file.
    /// </summary>
    public async Task<bool> ValidateFiles(ProjectWorkItem projectWorkItem)
    {
        _workCompleted = false;
        var workItems = projectWorkItem.Files.ToArray();
        var fileTickets = GenerateTickets(workItems);
        Prepare(workItems.Length);
        return await Task.Run(() =>
        {
            _jobStarter.StartLightValidationJobs(projectWorkItem, fileTickets);
            return true;
        });
    }

    /// <summary>
    /// The sink takes the starter's cancellation token, so it is refreshed on every run.
    /// </summary>
    private void Prepare(int numberOfJobs)
    {
        _jobStarter.SetNumberOfJobs(numberOfJobs);
        _callbackSink.CancellationToken = _jobStarter.CancellationToken;
    }

    /// <summary>
    /// Null items are skipped. Keys are item paths, so two items with the same path make Add throw
    /// ArgumentException. For files A and B, two tickets are created and each item's WorkItemId is
    /// set.
    /// </summary>
    private Dictionary<string, ITicket> GenerateTickets(params WorkItem[] workItems)
    {
        if (workItems == null || workItems.Length == 0)
        {
            return new();
        }

        var fileTickets = new Dictionary<string, ITicket>();
        foreach (var item in workItems.Where(w => w is not null))
        {
            var ticket = _ticketFactory();
            fileTickets.Add(item.Path, ticket);
            Trace.TraceInformation($"Analyzer job created: {ticket.TicketId}");
            // JobCompleted later finds the ticket through this id.
            item.WorkItemId = ticket.TicketId;
            _openTickets.AddOrUpdate(ticket.TicketId, ticket, (_, _) => ticket);
        }
        return fileTickets;
    }

    /// <summary>
    /// Message callbacks accept input, keep nothing and report success.
    /// </summary>
    public Task<bool> SendMessage(AnalyzerMessage message)
    {
        return Task.FromResult(true);
    }

    public Task<bool> SendMetadataMessage(AnalyzerMetadataMessage metadataMessage)
    {
        return Task.FromResult(true);
    }

    public Task<bool> SendMessages(AnalyzerMessage[] analyzerMessages)
    {
        return Task.FromResult(true);
    }

    public Task<bool> SendMetadataMessages(AnalyzerMetadataMessage[] metadataMessages)
    {
        return Task.FromResult(true);
    }

    /// <summary>
    /// An unknown or already removed id is ignored, so each ticket is disposed at most once.
    /// </summary>
    public Task JobCompleted(WorkItem item)
    {
        if (_openTickets.TryRemove(item.WorkItemId, out var ticket))
        {
            ticket.Dispose();
        }
        return Task.CompletedTask;
    }

    public Task WorkCompleted(bool isValid)
    {
        _workCompleted = true;
        return Task.CompletedTask;
    }

    public void AddAnalyzerCallback(IWorkflowAnalyzerCallback analyzerCallback)
    {
        _callbackSink.AddAnalyzerCallback(analyzerCallback);
    }

    /// <summary>
    /// Reports completion if the last run signalled WorkCompleted, otherwise cancellation, and then
    /// resets the sink in both cases.
    /// </summary>
    public void CancelAll()
    {
        if (_workCompleted)
        {
            _jobStarter.OnWorkCompleted();
        }
        else
        {
            _jobStarter.OnWorkCancelled();
        }
        _callbackSink.Reset();
    }

    public void OnConfigurationChanged()
    {
        _jobStarter.OnConfigurationChanged();
    }
}

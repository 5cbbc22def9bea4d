/*
 * Each query gets a fresh job id, registered in a shared concurrent map before the request goes
 * out. The server's callbacks, which may arrive on other threads, then find the job by id;
 * callbacks for unknown ids are ignored. ConnectToServer must run before Query, because it creates
 * the proxy every query uses. Results pile up in the job's queue until its done source completes,
 * is canceled or faults, and then they are filtered to the requested type.
 */
using System.Collections.Concurrent;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.DataBaseServer.Shared.Services;

/// <summary>
/// The client of a running database server: a query is a job whose results the server sends back in batches
/// through the callback, ended by its completion, cancellation or exception.
/// </summary>
public sealed class DataBaseServerAdapter : IDataBaseAdapter, IDataBaseService, IDataBaseQueryService, IDataBaseIpcCallback, IDisposable
{
    private readonly ConcurrentDictionary<Guid, QueryJob> _jobs = new();
    private DataBaseIpcClient _client;
    private IDataBaseIpcService _service;

    public async Task ConnectToServer(string endpoint, string friendlyName)
    {
        _client = new DataBaseIpcClient(friendlyName, this);
        _service = await _client.CreateProxy(endpoint, exeLocation: null, ownsServerInstance: false);
    }

    public async Task<IReadOnlyCollection<T>> Query<T>(DataBaseParseArgs args, CancellationToken ct = default)
    {
        var jobId = Guid.NewGuid();
        // Registered before the request is sent, so results that arrive early are not lost.
        var job = _jobs[jobId] = new QueryJob();
        try
        {
            // Canceling the token asks the server to cancel this job; the registration is undone
            // when the query returns.
            using var cancellation = ct.Register(() => _service.Cancel(jobId));
            await _service.Query(jobId, args);
            // WaitAsync also throws when ct is canceled, so the caller does not wait for the
            // server to confirm.
            await job.Done.Task.WaitAsync(ct);
            // Results of any other type are left out.
            return job.Results.OfType<T>().ToList();
        }
        finally
        {
            // After removal, late callbacks for this id do nothing.
            _jobs.TryRemove(jobId, out _);
        }
    }

    public Task OnPartialResultsAvailable(Guid jobId, object[] results)
    {
        if (_jobs.TryGetValue(jobId, out var job))
            results.ToList().ForEach(job.Results.Enqueue);
        return Task.CompletedTask;
    }

    public Task OnJobCompleted(Guid jobId) => End(jobId, job => job.Done.TrySetResult(true));

    public Task OnJobCanceled(Guid jobId) => End(jobId, job => job.Done.TrySetCanceled());

    public Task OnJobException(Guid jobId, Exception exception) => End(jobId, job => job.Done.TrySetException(exception));

    public Task OnJobProgress(Guid jobId, JobProgress progress) => Task.CompletedTask;

    public Task<DataBaseSerializationMode> GetSerializationMode() => Task.FromResult(DataBaseSerializationMode.None);

    public Task OnPartialResultsAvailableSerialized(Guid jobId, byte[] results)
        => throw new NotSupportedException("Results are asked for as objects.");

    public void Dispose() => _client?.Dispose();

    private Task End(Guid jobId, Action<QueryJob> end)
    {
        if (_jobs.TryGetValue(jobId, out var job))
            end(job);
        return Task.CompletedTask;
    }

    private sealed class QueryJob
    {
        public ConcurrentQueue<object> Results { get; } = new();
        /// <summary>
        /// RunContinuationsAsynchronously keeps the awaiting Query from resuming inline on the
        /// callback thread that completes the job.
        /// </summary>
        public TaskCompletionSource<bool> Done { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    private sealed class DataBaseIpcClient(string friendlyName, IDataBaseIpcCallback callback)
        : IpcFactoryBase<IDataBaseIpcService, IDataBaseIpcCallback>(friendlyName, callback, null, null)
    {
        protected override string AppName => "UiPath.Studio.DataBaseServer";

        protected override string FormatArguments(string endpoint) => $"--endpoint {endpoint}";
    }
}

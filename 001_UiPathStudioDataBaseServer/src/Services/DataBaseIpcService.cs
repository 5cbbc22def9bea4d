/*
 * Handles a client's database job requests over IPC: each request gets a job context, which is
 * registered as active and then handed to a single job runner for init, parse or query work.
 * Handshake must run first, because it stores the client name and builds the response sink that
 * StartJob uses to report creation and failures. The active-job dictionary is the shared state.
 * Cancel, expiry events raised by the sink and the pause of exclusive database access all work
 * from it. Queries first wait for parse jobs that are already active.
 */
using System.Collections.Concurrent;
using Nito.AsyncEx;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.Ipc.Models;
using UiPath.Studio.DataBaseServer.Models.Jobs;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.DataBaseServer.Services
{
    public sealed class DataBaseIpcService : IDataBaseIpcService, IIpcHandshake
    {
        private readonly DataBaseIpcResponseService.Factory _callbackSinkFactory;
        private readonly JobContext.Factory _jobContextFactory;
        private readonly IJobRunner _jobRunner;
        private readonly CoreIpcMessageWrapper<HandshakeArgs>.Factory _messageWrapperFactory;
        private readonly IDbAccessLockService _dbAccessLockService;
        private readonly IExclusiveDatabaseAccessService _databaseExclusiveAccessService;
        /// <summary>
        /// Holds a job from registration in AddActiveJob until DisposeJob removes it. The pause
        /// service receives this same dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IDisposableJobContext> _activeJobs = [];
        private readonly IParentProcessMonitor _processMonitor;

        private string _clientFriendlyName;
        private IDataBaseIpcResponseService _sink;
        /// <summary>
        /// Serialises callers of WaitPreviousParseJobs, so concurrent queries check for running
        /// parse jobs one at a time.
        /// </summary>
        private AsyncLock _queryLock = new();

        public DataBaseIpcService(
            JobRunner.Factory jobRunnerFactory,
            DataBaseIpcResponseService.Factory callbackSinkFactory,
            CoreIpcMessageWrapper<HandshakeArgs>.Factory messageWrapperFactory,
            JobContext.Factory jobContextFactory,
            IParentProcessMonitor processMonitor,
            IDbAccessLockService dbAccessLockService,
            IExclusiveDatabaseAccessService databaseExclusiveAccessService)
        {
            _callbackSinkFactory = callbackSinkFactory;
            _messageWrapperFactory = messageWrapperFactory;
            _jobContextFactory = jobContextFactory;
            _processMonitor = processMonitor;
            _dbAccessLockService = dbAccessLockService;
            _databaseExclusiveAccessService = databaseExclusiveAccessService;
            // One runner is created per service instance, and every job type shares it.
            _jobRunner = jobRunnerFactory();
        }

        public Task<bool> Cancel(Guid jobId)
        {
            // An id that is unknown or already removed is ignored, yet the result is still true.
            // The null check covers a cancel sent before any handshake.
            DisposeJob(jobId, context => _sink?.NotifyJobCanceled(context));
            return Task.FromResult(true);
        }

        public Task<bool> CancelAll()
        {
            // The keys are copied first, because Cancel removes entries from the dictionary during
            // the loop.
            foreach (var id in _activeJobs.Keys.ToList())
            {
                Cancel(id);
            }

            return Task.FromResult(true);
        }

        public Task<bool> Handshake(UiPath.Ipc.Message<HandshakeArgs> m) 
            => HandshakeInternal(_messageWrapperFactory(m));

        public Task<bool> Init(Guid jobId, DataBaseServerInitArgs args)
            => StartJob(jobId, context => _jobRunner.StartInitJob(args, context));

        public Task<bool> Parse(Guid jobId, DataBaseParseArgs args)
            => StartJob(jobId, context => _jobRunner.StartParseJob(args, context));

        public Task<bool> QueryWithWrappedArgs(Guid jobId, DatabaseArgsIpcWrapper wrapper)
        {
            // Any unwrapped value that is not DataBaseParseArgs, including null, returns false
            // without creating a job.
            var args = wrapper.Unwrap() as DataBaseParseArgs;
            if (args is null)
            {
                return Task.FromResult(false);
            }

            return Query(jobId, args);
        }

        public async Task<bool> Query(Guid jobId, DataBaseParseArgs args)
        {
            // The query job is created only after the parse jobs active at this point have
            // completed.
            await WaitPreviousParseJobs();

            return await StartJob(jobId, context => _jobRunner.StartQueryJob(args, context));
        }

        public async Task<bool> PauseDatabaseAccess(CancellationToken ct = default) =>
            await _databaseExclusiveAccessService.PauseDatabaseAccess(_activeJobs, ct);

        public async Task<bool> ResumeDatabaseAccess(CancellationToken ct = default) =>
            await _databaseExclusiveAccessService.ResumeDatabaseAccess(ct);

        private async Task AddActiveJob(Guid id, IDisposableJobContext context)
        {
            // Registration blocks while database access is paused, though the job's own token can
            // end the wait. The client has already been told the job was created.
            await _databaseExclusiveAccessService.WaitWhilePausedAsync(context.CancellationToken);
            // With a duplicate id, TryAdd keeps the first context, and the new one is never
            // tracked or disposed here.
            _activeJobs.TryAdd(id, context);
        }

        internal bool HasActiveJobs() => _activeJobs.Count > 0;

        /// <summary>
        /// TryRemove lets only one caller dispose a given context when a cancel and an expiry race.
        /// The token is cancelled before the callback runs, and disposal happens last. Returns
        /// false when the id is not active.
        /// </summary>
        private bool DisposeJob(Guid jobId, Action<IJobContext> beforeJobDispose = null)
        {
            if (_activeJobs.TryRemove(jobId, out var dispose))
            {
                using (dispose)
                {
                    dispose.CancellationTokenSource.Cancel();
                    beforeJobDispose?.Invoke(dispose);
                }
                
                return true;
            }

            return false;
        }

        private Task<bool> HandshakeInternal(ICoreIpcMessage<HandshakeArgs> m)
        {
            var payload = m.Payload;

            _clientFriendlyName = payload.ClientFriendlyName;

            var callback = m.GetCallback<IDataBaseIpcCallback>();
            _sink = _callbackSinkFactory(callback);
            // Lets the sink's expiry of a job remove and dispose it here.
            _sink.OnJobExpired += OnJobExpired;

            // The parent process is monitored only when the client supplies its id.
            if (payload.ParentProcessId.HasValue)
            {
                _processMonitor.Attach(payload.ParentProcessId.Value);
            }
            
            return Task.FromResult(true);
        }
        
        private void OnJobExpired(object sender, Guid jobId) => DisposeJob(jobId);
        
        private async Task<bool> StartJob(Guid jobId, Action<IJobContext> jobFunc)
        {
            // The context captures the current sink and client name, so a later handshake affects
            // only jobs created after it.
            var context = _jobContextFactory(jobId, _sink, _clientFriendlyName);
            _sink.NotifyJobCreated(context);
            await AddActiveJob(context.Id, context);
            try
            {
                // True is returned as soon as jobFunc returns without throwing.
                jobFunc(context);
            }
            catch (Exception e)
            {
                // Ends the job in its exception callback, which also removes and disposes it.
                _sink.NotifyException(context, e);
                // Rethrown so the IPC caller also sees the failure after the client has been
                // notified.
                throw;
            }
            
            return true;
        }

        Task IIpcHandshake.OnConnectionEstablished()
            => Task.CompletedTask;

        private async Task WaitPreviousParseJobs()
        {
            using var _ = await _queryLock.LockAsync();
            // The filter runs lazily over the live dictionary. Only jobs of Parse type are
            // awaited, and a job added during the loop may or may not be seen.
            foreach (var job in _activeJobs.Values.Where(j => j.UpdateRequiredType == UpdateRequiredType.Parse))
            {
                await job.JobDone;
            }
        }
    }
}

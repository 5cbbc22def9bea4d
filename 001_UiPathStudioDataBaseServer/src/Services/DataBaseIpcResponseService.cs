/*
 * Buffers partial job results per job context and pushes them to one IPC callback in batches every
 * 50 ms, either as objects or as serialized bytes, while progress goes out at once.
 * NotifyJobCreated must come first, because results for an unregistered context are dropped. The
 * final notifications drop or flush the buffer, call the client once and raise OnJobExpired.
 * Delivery tasks are recorded on the job context so that completion can wait for them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Shared.Threading;
using UiPath.Studio.App.Exceptions;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.Ipc.Shared;
using ExceptionMethods=UiPath.Shared.ExceptionMethods;

namespace UiPath.Studio.DataBaseServer.Services
{
    public sealed class DataBaseIpcResponseService : IDataBaseIpcResponseService
    {
        private readonly IDataBaseIpcCallback _callback;
        private readonly ITimer _timer;
        /// <summary>
        /// Fetched from the callback on the first non-empty flush and reused for every later job of
        /// this instance.
        /// </summary>
        private DataBaseSerializationMode? _serializationMode;
        private readonly TimeSpan _bufferTimeSpan = TimeSpan.FromMilliseconds(50);
        private readonly ConcurrentDictionary<IJobContext, ConcurrentQueue<object>> _resultBufferMap = new();

        public DataBaseIpcResponseService(IDataBaseIpcCallback callback, ITimer timer)
        {
            _callback = callback;
            _timer = timer;
            // The timer starts in the constructor, so flushing runs for the instance's lifetime
            // with no separate start call.
            _timer.Tick += OnTimerTick;
            _timer.Interval = _bufferTimeSpan;
            _timer.Start();
        }

        public event EventHandler<Guid> OnJobExpired;

        public void NotifyException(IJobContext context, Exception exception)
        {
            // A cancelled job reports no exception, does not clear its buffer here and raises no
            // OnJobExpired.
            if (context.CancellationToken.IsCancellationRequested)
            {
                return;
            }

            exception = exception.UnwrapAggregate();
            var jobId = context.Id;
            // Unsent partial results are discarded before the exception goes out.
            CleanupBuffer(context);
            TriggerFinalCallbackAction(context, () => { _callback.OnJobException(jobId, exception); });
        }

        public void NotifyJobCanceled(IJobContext context, bool notifyClient = true)
        {
            var jobId = context.Id;
            // The buffer is cleared before the token check, so even a call that throws below has
            // already discarded pending results.
            CleanupBuffer(context);

            if (notifyClient)
            {
                if (!context.CancellationToken.IsCancellationRequested)
                    throw new InvalidOperationException("This may not be called before the cancellation token is updated");
                TriggerFinalCallbackAction(context, () => { _callback?.OnJobCanceled(jobId); });
            }
        }

        public async Task NotifyJobCompleted(IJobContext context)
        {
            var jobId = context.Id;

            try
            {
                // Make sure that we send all results to the client that is stored in the _resultBufferMap.
                // 1. Wait until all background tasks scheduled by SendPendingResults have been completed. If we don't do this, then
                // the method below would immediately mark them as complete since SendPendingResults is protected agains recursion.
                await Task.WhenAll(context.GetTasks(nameof(SendPendingResults)));
                // 2. Send all pending results.
                SendPendingResults(context);
                // 3. Wait for the tasks scheduled by SendPendingResults to be complete
                await Task.WhenAll(context.GetAllTasks());
            }
            finally
            {
                CleanupBuffer(context);
            }

            // The buffer is cleaned in finally even if waiting fails; a job cancelled in the
            // meantime gets no completion callback and no OnJobExpired.
            if (context.CancellationToken.IsCancellationRequested)
            {
                return;
            }

            TriggerFinalCallbackAction(context, () => { _callback.OnJobCompleted(jobId); });
        }

        public void NotifyJobCreated(IJobContext context)
        {
            // TryAdd keeps the existing queue if the same context is registered twice.
            _resultBufferMap.TryAdd(context, new ConcurrentQueue<object>());
        }

        public void SendPartialResult(IJobContext context, object result)
        {
            if (context.CancellationToken.IsCancellationRequested) return;
            if (!_resultBufferMap.TryGetValue(context, out var queue))
                return;
            queue.Enqueue(result);
        }

        public void SendProgress(IJobContext context, JobProgress result)
        {
            // Progress bypasses the buffer and the timer and is sent on the caller's thread.
            _callback.OnJobProgress(context.Id, result);
        }

        private void CleanupBuffer(IJobContext jobContext)
        {
            _resultBufferMap.TryRemove(jobContext, out _);
        }

        private void OnTimerTick(object sender, TimerEventArgs e)
        {
            if (_resultBufferMap.Count == 0) return;
            // The timer is stopped for the pass and restarted afterwards, and the keys are
            // snapshotted, so contexts removed mid-pass are skipped by the lookup in
            // SendPendingResults.
            _timer.Stop();
            foreach (var context in _resultBufferMap.Keys.ToList())
            {
                SendPendingResults(context);
            }
            _timer.Start();
        }

        private void SendPendingResults(IJobContext context)
        {
            var cancellationToken = context.CancellationToken;

            if (cancellationToken.IsCancellationRequested) return;
            if (!_resultBufferMap.TryGetValue(context, out var queue))
                return;

            var completionSource = new TaskCompletionSource<bool>();

            try
            {
                // Registering an uncompleted task under this method's name lets NotifyJobCompleted
                // await an in-flight pass; finally completes it and removes the entry, even on
                // early return.
                context.AddTask(nameof(SendPendingResults), completionSource.Task);
                var results = new List<object>();
                while (queue.TryDequeue(out var result))
                    results.Add(result);

                // Results already dequeued are discarded if cancellation arrived during the drain.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                if (results.Count == 0) return;

                _serializationMode ??= _callback.GetSerializationMode().GetResult();
                Task notificationTask;
                // None sends the objects as they are; any other mode sends one byte array built by
                // Serialize.
                if (_serializationMode.Value == DataBaseSerializationMode.None)
                {
                    notificationTask = _callback.OnPartialResultsAvailable(context.Id, results.ToArray());
                }
                else
                {
                    var bytes = Serialize(results.ToArray());
                    notificationTask = _callback.OnPartialResultsAvailableSerialized(context.Id, bytes);
                }

                // Tracking the send task lets NotifyJobCompleted wait for delivery through
                // GetAllTasks.
                context.AddTask(nameof(_callback.OnPartialResultsAvailable), notificationTask);
            }
            finally
            {
                completionSource.SetResult(true);
                context.RemoveAllTasks(nameof(SendPendingResults));
            }
        }

        private byte[] Serialize(object[] results)
        {
            // None is handled before this call; a mode other than Binary or Json throws.
            switch (_serializationMode!.Value)
            {
                case DataBaseSerializationMode.Binary:
                    return BinaryFormatterUtils.Serialize(results);
                case DataBaseSerializationMode.Json:
                {
                    var json = JsonValueFactory.Create<object[]>(results, null);
                    return System.Text.Encoding.UTF8.GetBytes(json.Value);
                }
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Callback exceptions are traced and swallowed, so OnJobExpired is still raised for the
        /// job id.
        /// </summary>
        private void TriggerFinalCallbackAction(IJobContext jobContext, Action finalCallbackAction)
        {
            try
            {
                finalCallbackAction();
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e);
            }

            OnJobExpired?.SafeInvoke(this, jobContext.Id);
        }
        
        public delegate IDataBaseIpcResponseService Factory(IDataBaseIpcCallback callback);
    }

}

/*
 * Buffers analyzer messages and forwards them, along with job-completion and work-completed
 * notices, to every registered callback. Messages wait in a queue that a one-shot 100 ms timer
 * drains in batches of at most 500. Each batch goes to a background work item, which sends it to
 * each callback in turn. An active-job counter starts at one and counts pending work items;
 * WorkCompleted removes that baseline unit. Once the counter reads zero and the queue is empty,
 * callbacks receive WorkCompleted and the counter is set back to one for the next round.
 */
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Studio.App.Dispose;
using Timer = System.Timers.Timer;

namespace UiPath.Studio.Analyzer.Service
{
    internal sealed class CallbackSink : IWorkflowAnalyzerCallback, ICallbackSink
    {
        /// <summary>
        /// The list is replaced as a whole through ImmutableInterlocked, so loops reading the field
        /// enumerate a fixed snapshot while callbacks are added or removed.
        /// </summary>
        private ImmutableList<IWorkflowAnalyzerCallback> _callbacks = ImmutableList<IWorkflowAnalyzerCallback>.Empty;
        private readonly TaskFactory _taskFactory;
 
        /// <summary>
        /// One-shot timer: it restarts only when a tick found messages or when a new message is
        /// queued.
        /// </summary>
        private readonly Timer _timer;
        /// <summary>
        /// Guards timer start and stop together with queue draining, and ShouldTriggerWorkCompleted
        /// also takes it, so the completion check cannot interleave with a tick.
        /// </summary>
        private readonly object _timerLock = new();
        private const int MaxMessagesPerSend = 500;
        private const int TimerTickMs = 100;
        private const int SendMessageTimeoutMs = 5 * 1000;

        private readonly ConcurrentQueue<IAnalyzerMessage> _messageQueue = new();

        private readonly object _notifySync = new object();
        /// <summary>
        /// Counts pending work plus one baseline unit that is held until WorkCompleted is
        /// processed; completion is reported only when this reads zero.
        /// </summary>
        private int _activeJobCount;
        private bool _isValid;

        public CancellationToken CancellationToken { get; set; }

        public CallbackSink()
        {
            _timer = new Timer(TimerTickMs)
            {
                AutoReset = false
            };
            
            _timer.Elapsed += _timer_Elapsed;

            // Work items run on the concurrent side of the scheduler pair, so items from different
            // calls may run in parallel.
            _taskFactory = new TaskFactory(new ConcurrentExclusiveSchedulerPair().ConcurrentScheduler);
            
            // Raises the counter to one, the baseline that WorkCompleted later removes.
            ResetToInitialState();
        }

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            List<IAnalyzerMessage> messagesToSend = new();
            lock (_timerLock)
            {   
                // Cancels any restart that a concurrent SendMessageInternal made after this tick
                // fired; this handler drains those messages anyway.
                _timer.Stop();

                // Example: with 1200 messages queued, successive ticks send 500, 500 and 200, and
                // the next tick finds nothing and leaves the timer stopped.
                while (messagesToSend.Count < MaxMessagesPerSend && _messageQueue.TryDequeue(out var message))
                {
                    messagesToSend.Add(message);
                }

                if (messagesToSend.Count > 0)
                {
                    _timer.Start();

                    // the send is counted before the lock is left, so the queue never looks empty with it uncounted
                    Trace.TraceInformation("Analyzer timer send messages");

                    SendMessagesInternal(messagesToSend.ToArray());
                }
            }
        }

        public void AddAnalyzerCallback(IWorkflowAnalyzerCallback analyzerCallback)
        {
            // Adding the same callback twice keeps a single entry.
            ImmutableInterlocked.Update(ref _callbacks, callbacks => callbacks.Contains(analyzerCallback) ? callbacks : callbacks.Add(analyzerCallback));
        }

        public void RemoveAnalyzerCallback(IWorkflowAnalyzerCallback analyzerCallback)
        {
            ImmutableInterlocked.Update(ref _callbacks, callbacks => callbacks.Remove(analyzerCallback));
        }

        public Task JobCompleted(WorkItem item)
        {
            if (item == null)
            {
                return Task.CompletedTask;
            }

            // The item is counted before it is scheduled, so completion cannot be reported while
            // it is still pending.
            FlagJobStart();

            AddWorkItem(() =>
            {
                Trace.TraceInformation($"Analyzer job completed: {item.WorkItemId}");

                // The disposable decrements the count when the loop ends or when cancellation
                // returns early, before TriggerWorkCompleted checks the count; on cancellation no
                // completion check runs here.
                using (new DisposableAction(FlagJobEnd))
                foreach (var analyzerCallback in _callbacks)
                {
                    if (CancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    analyzerCallback.JobCompleted(item);
                }

                TriggerWorkCompleted();
            });

            return Task.CompletedTask;
        }

        public Task<bool> SendMessage(AnalyzerMessage message) => SendMessageInternal(message);

        public Task<bool> SendMetadataMessage(AnalyzerMetadataMessage metadataMessage) => SendMessageInternal(metadataMessage);

        private Task<bool> SendMessageInternal(IAnalyzerMessage message)
        {
            if(message is null)
            {
                return Task.FromResult(false);
            }

            // The message is queued before the timer starts so the next tick sees it. True only
            // means the message was accepted for a later send, and a null message is refused with
            // false.
            _messageQueue.Enqueue(message);

            lock (_timerLock)
            {
                _timer.Start();
            }

            return Task.FromResult(true);
        }

        private void AddWorkItem(Action action) => _taskFactory.StartNew(action);

        public void Dispose()
        {
            _timer.Dispose();
        }

        public void Reset()
        {
            // Drops queued messages only; the job counter and callbacks are left as they are.
            while (!_messageQueue.IsEmpty)
            {
                _messageQueue.TryDequeue(out _);
            }
        }

        public Task<bool> SendMessages(AnalyzerMessage[] analyzerMessages) => SendMessagesInternal(analyzerMessages);

        public Task<bool> SendMetadataMessages(AnalyzerMetadataMessage[] metadataMessages) => SendMessagesInternal(metadataMessages);

        private Task<bool> SendMessagesInternal(IAnalyzerMessage[] messages)
        {
            FlagJobStart();

            AddWorkItem(() =>
            {
                using (new DisposableAction(FlagJobEnd))
                foreach (var analyzerCallback in _callbacks)
                {
                    if (CancellationToken.IsCancellationRequested)
                    {
                        return;
                    }

                    // Each callback gets the plain messages even when there are none, while
                    // metadata is sent only if there is some. A send that takes longer than 5 s is
                    // traced and the loop moves on without waiting for it.
                    var analyzerMessages = messages.OfType<AnalyzerMessage>().ToArray();
                    var result = analyzerCallback.SendMessages(analyzerMessages).Wait(SendMessageTimeoutMs);
                    if (!result)
                    { 
                        Trace.WriteLine("Timeout in analyzer send messages"); 
                    }

                    var analyzerMetadataMessages = messages.OfType<AnalyzerMetadataMessage>().ToArray();
                    if (analyzerMetadataMessages.Length > 0)
                    {

                        result = analyzerCallback.SendMetadataMessages(analyzerMetadataMessages).Wait(SendMessageTimeoutMs);
                        if (!result)
                        {
                            Trace.WriteLine("Timeout in analyzer send messages");
                        }
                    }
                }

                TriggerWorkCompleted();
            });

            // Returns before any callback is contacted.
            return Task.FromResult(true);
        }

        public Task WorkCompleted(bool isValid)
        {
            // Stored now and read when NotifyWorkCompleted runs; a second call before then
            // overwrites it.
            _isValid = isValid;

            AddWorkItem(() =>
            {
                // Removes the baseline unit set by ResetToInitialState.
                FlagJobEnd();
                TriggerWorkCompleted();
            });

            return Task.CompletedTask;
        }

        private void TriggerWorkCompleted()
        {
            // The check and the reset share one lock, so only one caller sees zero and reports.
            // The counter goes back to one before the lock is left, and callbacks are notified
            // outside it.
            lock (_notifySync)
            {
                if (!ShouldTriggerWorkCompleted())
                {
                    return;
                }

                ResetToInitialState();
            }

            NotifyWorkCompleted();
        }

        private void NotifyWorkCompleted()
        {
            foreach (var analyzerCallback in _callbacks)
            {
                if (CancellationToken.IsCancellationRequested)
                {
                    return;
                }

                analyzerCallback.WorkCompleted(_isValid);
            }
        }

        private void ResetToInitialState() => FlagJobStart();

        private void FlagJobStart() => Interlocked.Increment(ref _activeJobCount);

        private void FlagJobEnd() => Interlocked.Decrement(ref _activeJobCount);

        private bool ShouldTriggerWorkCompleted()
        {
            lock (_timerLock)
            {
                // CompareExchange with equal values works as an atomic read of the counter.
                return Interlocked.CompareExchange(ref _activeJobCount, 0, 0) == 0 && _messageQueue.IsEmpty;
            }
        }
    }
}

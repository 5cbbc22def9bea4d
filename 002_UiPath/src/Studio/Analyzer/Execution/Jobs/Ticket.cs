/*
 * Tracks one batch of jobs. Its cancellation token fires when either the job runner or this ticket
 * is cancelled. A counter of outstanding jobs is adjusted atomically, and callers await a task
 * that Complete or Cancel resolves.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Analyzer.Execution.Jobs
{
    internal sealed class Ticket : ITicket, IDisposable
    {
        private readonly CancellationTokenSource _ownTokenSource;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly TaskCompletionSource<bool> _taskCompletionSource;
        private readonly CancellationToken _cancellationToken;
        private int _count;
        internal bool _isDisposed;

        public Ticket(IJobRunner jobRunner)
        {
            TicketId = Guid.NewGuid().ToString();
            _ownTokenSource = new CancellationTokenSource();
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(jobRunner.CancellationToken, _ownTokenSource.Token);
            _cancellationToken = _cancellationTokenSource.Token;
            _taskCompletionSource = new TaskCompletionSource<bool>();
        }

        public CancellationToken CancellationToken => _cancellationToken;

        public int Count => _count;

        public string TicketId { get; }

        /// <summary>
        /// The wait task is resolved with false before the own source is cancelled, and a ticket
        /// that has already completed keeps its true result.
        /// </summary>
        public void Cancel()
        {
            if (!_taskCompletionSource.Task.IsCompleted)
            {
                _taskCompletionSource.SetResult(false);
            }

            _ownTokenSource.Cancel();
        }

        public Task WaitAsync()
        {
            return _taskCompletionSource.Task;
        }

        public int Decrement() => Interlocked.Decrement(ref _count);

        /// <summary>
        /// TrySetResult makes Complete a no-op after Cancel or an earlier Complete.
        /// </summary>
        public void Complete() => _taskCompletionSource.TrySetResult(true);

        /// <summary>
        /// After cancellation, new work is not counted, so from then on the count can only fall.
        /// </summary>
        public void Increment()
        {
            if (CancellationToken.IsCancellationRequested)
            {
                return;
            }

            Interlocked.Increment(ref _count);
        }

        /// <summary>
        /// The flag makes repeated calls harmless; the linked source is disposed together with the
        /// ticket's own source.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _ownTokenSource.Dispose();
            _cancellationTokenSource.Dispose();
            _isDisposed = true;
        }
    }
}

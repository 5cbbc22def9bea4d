/*
 * Declares a disposable ticket. It holds a counter that is incremented and decremented, where
 * Decrement returns an int. It can also be cancelled, completed and awaited.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Analyzer.Execution
{
    internal interface ITicket : IDisposable
    {
        CancellationToken CancellationToken { get; }
        void Increment();
        int Decrement();
        string TicketId { get; }
        void Cancel();
        Task WaitAsync();
        void Complete();
    }
}

/*
 * Declares a disposable sink for workflow analyzer callbacks, which are added and removed one at a
 * time. The sink can be reset and has a settable cancellation token.
 */
using System;
using System.Threading;
using UiPath.Analyzer.Shared;

namespace UiPath.Studio.Analyzer.Service
{
    internal interface ICallbackSink : IDisposable
    {
        void AddAnalyzerCallback(IWorkflowAnalyzerCallback analyzerCallback);
        void RemoveAnalyzerCallback(IWorkflowAnalyzerCallback analyzerCallback);

        void Reset();

        CancellationToken CancellationToken { get; set; }
    }
}

/*
 * Declares a runner that starts processing jobs and keeps an expected job count, which can be set
 * and decremented. It also exposes a cancellation token.
 */
using System.Threading;

namespace UiPath.Studio.Analyzer.Execution
{
    internal interface IJobRunner
    {
        CancellationToken CancellationToken { get; }

        void Reset();
        void Start(params IProcessingJob[] jobs);
        void SetNumberOfJobs(int expectedNumberOfJobs);
        void DecrementNumberOfJobs();
    }
}

namespace UiPath.Studio.Analyzer.Execution;

/// <summary>
/// Holds the cancellation of the current run and the number of file and project jobs it expects.
/// Running the analysis jobs themselves comes with the analysis work (issue 11).
/// </summary>
internal sealed class JobRunner : IJobRunner
{
    private CancellationTokenSource _cancellationTokenSource = new();
    private int _expectedNumberOfJobs;

    public CancellationToken CancellationToken => _cancellationTokenSource.Token;

    public void Reset()
    {
        var previous = Interlocked.Exchange(ref _cancellationTokenSource, new CancellationTokenSource());
        previous.Cancel();
        previous.Dispose();
    }

    public void Start(params IProcessingJob[] jobs)
        => throw new NotSupportedException("Running analysis jobs is not available in this build.");

    public void SetNumberOfJobs(int expectedNumberOfJobs) => _expectedNumberOfJobs = expectedNumberOfJobs;

    public void DecrementNumberOfJobs() => Interlocked.Decrement(ref _expectedNumberOfJobs);
}

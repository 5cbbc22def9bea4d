/*
 * Base class for analyzer jobs: gives each job a fresh GUID id and a ticket. Execute checks
 * cancellation first and converts any exception from ExecuteInternal into an error result carrying
 * the exception text. ClearChildJobs does nothing unless overridden.
 */
namespace UiPath.Studio.Analyzer.Execution.Jobs;

internal abstract class JobBase : IProcessingJob
{
    protected JobBase(ITicket jobTicket)
    {
        // A new GUID string per instance, so ids differ even for jobs over the same object.
        JobId = Guid.NewGuid().ToString();
        Ticket = jobTicket;
    }

    public string JobId { get; }

    public ITicket Ticket { get; private set; }

    public ExecutionResult Execute()
    {
        try
        {
            if (IsCancellationRequested())
            {
                return ExecutionResult.Cancelled();
            }

            return ExecuteInternal();
        }
        catch (Exception unhandledException)
        {
            // The full exception text, including stack trace, becomes the error message.
            return ExecutionResult.Error(this, unhandledException.ToString());
        }
    }

    protected abstract ExecutionResult ExecuteInternal();

    public virtual void ClearChildJobs()
    {
    }

    protected bool IsCancellationRequested()
    {
        return Ticket.CancellationToken.IsCancellationRequested;
    }
}

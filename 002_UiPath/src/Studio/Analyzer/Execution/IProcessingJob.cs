/*
 * Declares a unit of analysis work with an identifier and a ticket. It executes to one result and
 * can clear its child jobs.
 */
namespace UiPath.Studio.Analyzer.Execution
{
    internal interface IProcessingJob
    {
        string JobId { get; }
        ITicket Ticket { get; }
        ExecutionResult Execute();
        void ClearChildJobs();
    }
}

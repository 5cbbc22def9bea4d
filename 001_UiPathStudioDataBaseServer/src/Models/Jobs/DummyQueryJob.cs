/*
 * Produces synthetic query output. For each workflow in the arguments it reports progress, checks
 * for cancellation, emits 10,000 text partial results tagged with the client name and an index,
 * then sleeps half a second before moving on.
 */
using System.Threading;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class DummyQueryJob : JobBase, IDbQueryJob<DummyQueryResult>
{
    public delegate IDbQueryJob<DummyQueryResult> Factory(IJobContext context, DummyQueryArgs queryArgs);

    public DummyQueryJob(IJobContext context, DummyQueryArgs queryArgs)
        : base(context) =>
        this.QueryArgs = queryArgs;

    public DummyQueryArgs QueryArgs { get; }

    /// <summary>
    /// Always reports a parse as the required update kind.
    /// </summary>
    public UpdateRequiredType UpdateRequiredType => UpdateRequiredType.Parse;

    public void Execute(IJobExecuteArgs<DummyQueryResult> args)
    {
        var cancellationToken = args.CancellationToken;
        var workflowsProcessed = 0;
        // Each workflow's share of 100. With 4 workflows it is 25, so reported progress runs 0,
        // 25, 50, 75 and never reaches 100, because it is sent before each workflow's work.
        var progressPerWorkflow = 100.0 / this.QueryArgs.Workflows.Count;
        foreach (var workflow in this.QueryArgs.Workflows)
        {
            args.OnProgressChanged?.Invoke(new JobProgress
            {
                OperationName = $"Query {workflow}", Progress = (int)(workflowsProcessed * progressPerWorkflow)
            });
            // Cancellation is seen only once per workflow, so a cancel that arrives mid-loop takes
            // effect at the next workflow.
            cancellationToken.ThrowIfCancellationRequested();
            for (int i = 0; i < 10000; i++)
            {
                args.OnPartialResultAvailable?.Invoke(new DummyQueryResult
                {
                    Text = $"{workflow}. - {Context.ClientFriendlyName} @ {i}"
                });
            }

            Thread.Sleep(500);
            workflowsProcessed++;
        }
    }
}

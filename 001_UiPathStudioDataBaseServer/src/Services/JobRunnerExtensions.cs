/*
 * Chains a continuation onto a task and registers the resulting task in the job context under a
 * key, so later stages can wait on it.
 */
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

namespace UiPath.Studio.DataBaseServer.Services;

internal static class JobRunnerExtensions
{
    internal static Task ContinueWith(
        this Task task,
        IJobContext jobContext,
        Func<Task> continuation,
        string continuationTaskKey,
        CancellationToken ct)
    {
        var continuationTask = task.ContinueWith(_ => continuation(),
                                                 ct,
                                                 TaskContinuationOptions.None,
                                                 TaskScheduler.Default);
        jobContext.AddTask(continuationTaskKey, continuationTask);
        return continuationTask;
    }

    /// <summary>
    /// Example: GetWaitTaskKey&lt;IParseJob&gt;() gives "wait all IParseJob".
    /// </summary>
    internal static string GetWaitTaskKey<T>() => $"wait all {typeof(T).Name}";
}

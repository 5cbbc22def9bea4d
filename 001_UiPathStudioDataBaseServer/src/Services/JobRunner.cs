/*
 * Runs database-server jobs as tasks on two scheduler pairs that cap CPU use and keep database
 * writes from overlapping reads. Parse and query requests are held until an init job has been
 * started, then either run a query directly or first run an update chain: detect changes, parse in
 * batches and write parsed models, or hash files and write hashes. Partial results from one stage
 * start tasks for the next stage. Each task is registered in the job context under a key, so a
 * later stage can wait for every task of the stage before it. Completion, progress, partial
 * results and exceptions go back through the context's callback service.
 */
using UiPath.Studio.DataBaseServer.Models.Jobs;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Services;

public sealed class JobRunner : IJobRunner, IDisposable
{
    private readonly IJobFactory _jobFactory;
    private bool _isDisposed;
    /// <summary>
    /// Supplies the default cancellation token of all four task factories and is disposed in
    /// Dispose.
    /// </summary>
    private readonly CancellationTokenSource _shutdown = new();
    /// <summary>
    /// Set by StartInitJob; tasks built by WaitInitialized block on it before running their action.
    /// </summary>
    private readonly TaskCompletionSource<DataBaseServerInitArgs> _initCompletionSource = new();

    public JobRunner(IJobFactory jobFactory)
    {
        // Half the processor count, rounded up: 8 processors give 4, 1 processor gives ceil(0.5) =
        // 1, so the limit is never zero.
        var parseProcessorCount = (int)Math.Ceiling(Environment.ProcessorCount / 2.0);
        var readAndWriteDbSchedule = new ConcurrentExclusiveSchedulerPair(TaskScheduler.Default, parseProcessorCount);
        // Currently, Parse and Hash are CPU heavy jobs in the DataBase Server - no Exclusive requirements
        var parseAndHashSchedule = new ConcurrentExclusiveSchedulerPair(TaskScheduler.Default, parseProcessorCount);
        // Reads use the concurrent side and writes the exclusive side of the same pair, so a write
        // never runs alongside a read or another write.
        ReadDbTaskFactory = this.CreateTaskFactory(readAndWriteDbSchedule.ConcurrentScheduler);
        WriteDbTaskFactory = this.CreateTaskFactory(readAndWriteDbSchedule.ExclusiveScheduler);
        // Parse and hash share one concurrent scheduler, so together they are capped at
        // parseProcessorCount running tasks.
        ParseTaskFactory = this.CreateTaskFactory(parseAndHashSchedule.ConcurrentScheduler);
        HashTaskFactory = this.CreateTaskFactory(parseAndHashSchedule.ConcurrentScheduler);
        _jobFactory = jobFactory;
    }

    internal TaskFactory ParseTaskFactory { get; }
    internal TaskFactory HashTaskFactory { get; }
    internal TaskFactory ReadDbTaskFactory { get; }
    internal TaskFactory WriteDbTaskFactory { get; }

    public void StartInitJob(DataBaseServerInitArgs args, IJobContext context)
    {
        var ct = context.CancellationToken;
        var job = _jobFactory.InitJobFactory(context, args);

        void StartInitTask(TaskFactory taskFactory)
        {
            var task = CreateJob(job, new JobExecuteArgs { CancellationToken = ct }, taskFactory);
            context.AddTask(nameof(IInitJob), task);
            ContinueWithJobCompleted(task, context);
            // Created with the parse factory's options but started on the exclusive write
            // scheduler, so no read-scheduler task runs while it does.
            task.Start(WriteDbTaskFactory.Scheduler);
        }

        // For now the init job will only parse and detect changed workflows, which should not present any race condition:
        StartInitTask(ParseTaskFactory);

        // Releases waiting actions as soon as the init task is queued, not when it finishes;
        // TrySetResult ignores any later call, so only the first args are kept.
        _initCompletionSource.TrySetResult(args);
    }

    public void StartParseJob(DataBaseParseArgs parseArgs, IJobContext context)
    {
        // Set before the work is deferred, so the context reports a parse update while it waits
        // for init.
        context.UpdateRequiredType = UpdateRequiredType.Parse;
        StartActionAfterInit(() =>
        {
            StartDetectChangesJob(context, parseArgs, () =>
            {
                context.CallbackService.NotifyJobCompleted(context);
                return Task.CompletedTask;
            });
        }, context);
    }

    public void StartQueryJob(DataBaseParseArgs queryArgs, IJobContext context)
    {
        // The first matching args type wins, so an args type derived from one listed earlier is
        // handled by the earlier branch.
        if (TryStartQueryJob<QueryWorkflowModelArgs, QueryWorkflowModelResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QueryWorkflowModelJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<QueryFileReferencesArgs, QueryFileReferencesResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QueryFileReferencesJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<QueryReferencedFilesArgs, QueryReferencedFilesResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QueryReferencedFilesJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<QueryActivityReferencesArgs, QueryActivityReferencesResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QueryActivityReferencesJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<QueryVariableReferencesArgs, QueryVariableReferencesResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QueryVariableReferencesJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<SearchWorflowContentArgs, SearchWorkflowContentResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.SearchWorkflowContentJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<QueryObjectReferencesArgs, QueryObjectReferencesResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QueryObjectReferencesJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<QuerySyncObjectsArgs, QuerySyncObjectsResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QuerySyncObjectsJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<QueryPackageBindingReferencesArgs, QueryPackageBindingReferencesResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QueryPackageBindingReferencesJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<DummyQueryArgs, DummyQueryResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.DummyQueryJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<QueryTriggerModelArgs, QueryTriggerModelResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QueryTriggerModelJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<QueryJsonRecordArgs, QueryJsonRecordResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QueryJsonRecordJobFactory(jobContext, arg))) return;
        if (TryStartQueryJob<QueryFileHashArgs, QueryFileHashResult>(queryArgs, context,
                (jobContext, arg) => _jobFactory.QueryFileHashJobFactory(jobContext, arg))) return;

        // I can't find a generic way to check if the Type is a TArgs without passing two types:
        throw new NotImplementedException("Parameter " + queryArgs?.GetType().Name + " is not supported");
    }

    private bool TryStartQueryJob<TArgs, TResult>(
        DataBaseParseArgs queryArgs,
        IJobContext context,
        Func<IJobContext, TArgs, IDbQueryJob<TResult>> jobFactory)
        where TArgs : DataBaseParseArgs
    {
        // A null queryArgs matches no type, so every branch returns false and StartQueryJob
        // throws.
        if (queryArgs is TArgs args)
        {
            StartActionAfterInit(() =>
            {
                // The job itself is only built once init has been released, inside the
                // read-scheduler task.
                var job = jobFactory(context, args);
                StartQueryJob(job, args, context);
            }, context);

            return true;
        }

        return false;
    }

    private Task WaitInitialized(Action onInitCompleted, CancellationToken ct)
    {
        return new Task(() =>
        {
            // Blocks a read-scheduler thread while waiting, taking one of its concurrency slots;
            // if ct is canceled the wait throws and the action is skipped.
            if (!_initCompletionSource.Task.IsCompleted) _initCompletionSource.Task.Wait(ct);
            onInitCompleted();
        }, ct);
    }

    private static void ContinueWithJobCompleted(Task task, IJobContext context)
    {
        // The async lambda's task completes at its first await, so this continuation does not wait
        // for the notification to finish.
        task.ContinueWith(async _ => await context.CallbackService.NotifyJobCompleted(context),
                          context.CancellationToken,
                          TaskContinuationOptions.OnlyOnRanToCompletion,
                          TaskScheduler.Default);
    }

    private static Task CreateJob(IJob job, IJobExecuteArgs args, TaskFactory taskFactory)
    {
        var ct = args.CancellationToken;
        // Returned unstarted: the factory supplies only creation options, and the caller picks the
        // scheduler when it calls Start.
        var task = new Task(() => { job.Execute(args); }, ct, taskFactory.CreationOptions);
        // Reports the task's AggregateException when Execute throws; nothing is sent on success or
        // cancellation.
        task.ContinueWith(r => { job.Context.CallbackService.NotifyException(job.Context, r.Exception); },
                          ct,
                          TaskContinuationOptions.OnlyOnFaulted,
                          TaskScheduler.Default);
        return task;
    }

    /// <summary>
    /// Same as CreateJob, but the typed args carry the partial-result and progress callbacks that
    /// chain the next stage.
    /// </summary>
    private static Task CreateJobWithResults<T>(IJob<T> job, IJobExecuteArgs<T> args, TaskFactory taskFactory)
    {
        var ct = args.CancellationToken;
        var task = new Task(() => { job.Execute(args); }, ct, taskFactory.CreationOptions);
        task.ContinueWith(r => { job.Context.CallbackService.NotifyException(job.Context, r.Exception); },
                          ct,
                          TaskContinuationOptions.OnlyOnFaulted,
                          TaskScheduler.Default);
        return task;
    }

    private Task CreateParseJob(IJobContext context, IEnumerable<DetectChangesResult> detectChangesResults)
    {
        var job = _jobFactory.ParseJobFactory(detectChangesResults, context);
        var ct = context.CancellationToken;
        var args = new JobExecuteArgs<IReadOnlyCollection<ParseJobResult>>
        {
            CancellationToken = ct,
            OnPartialResultAvailable = results =>
            {
                // Each partial parse result becomes its own write job on the exclusive scheduler,
                // registered under the write key so the detect-changes chain waits for it.
                var task = CreateJob(_jobFactory.WriteJobFactory(context, results), new JobExecuteArgs { CancellationToken = ct }, WriteDbTaskFactory);
                context.AddTask(nameof(IWriteFileModelJob), task);
                task.Start(WriteDbTaskFactory.Scheduler);
            },
            OnProgressChanged = (JobProgress progress) => { context.CallbackService.SendProgress(context, progress); }
        };
        return CreateJobWithResults(job, args, ParseTaskFactory);
    }

    private TaskFactory CreateTaskFactory(TaskScheduler scheduler)
    {
        // Tasks created through the factory's own methods get the shutdown token; CreateJob copies
        // only the creation options.
        return new TaskFactory(_shutdown.Token, TaskCreationOptions.PreferFairness, TaskContinuationOptions.None, scheduler);
    }

    private void StartDetectChangesJob(IJobContext context, DataBaseParseArgs parseArgs, Func<Task> continuation)
    {
        var job = _jobFactory.DetectChangesJobFactory(context, parseArgs.Workflows);
        var ct = context.CancellationToken;
        // Based on the total workflow count, not on the size of each partial result: 20 workflows
        // give 20 / 4 = 5, 3 give max(2, 0) = 2, 100 give min(8, 25) = 8.
        var batchSize = GetBatchSize(parseArgs.Workflows.Count);
        var args = new JobExecuteArgs<IReadOnlyCollection<DetectChangesResult>>
        {
            CancellationToken = ct,
            OnPartialResultAvailable = results =>
            {
                // Splits the results into consecutive chunks of batchSize: 12 results with
                // batchSize 5 give chunks of 5, 5 and 2, each parsed by its own task.
                foreach (var chunk in results
                    .Select((x, i) => new { Index = i, Value = x })
                    .GroupBy(x => x.Index / batchSize)
                    .Select(x => x.Select(v => v.Value).ToList()))
                {
                    var task = CreateParseJob(context, chunk);
                    context.AddTask(nameof(IParseJob), task);
                    task.Start(ParseTaskFactory.Scheduler);
                }
            }
        };
        var detectChangesTask = CreateJobWithResults(job, args, ReadDbTaskFactory);
        // The chain runs detect changes, then all parse tasks, then all write tasks, then
        // continuation; GetTasks is called only when the previous stage ends, so tasks started
        // from its partial results are included, and each step runs whatever that stage's outcome
        // unless ct is canceled.
        detectChangesTask.ContinueWith(context,
            () => Task.WhenAll(context.GetTasks(nameof(IParseJob))).ContinueWith(context, () =>
                Task.WhenAll(context.GetTasks(nameof(IWriteFileModelJob))).ContinueWith(context, continuation, JobRunnerExtensions.GetWaitTaskKey<IWriteFileModelJob>(), ct),
                JobRunnerExtensions.GetWaitTaskKey<IParseJob>(), ct),
            JobRunnerExtensions.GetWaitTaskKey<IDetectChangesJob>(), ct);

        // Registered before Start, so the context already lists it while it is queued.
        context.AddTask(nameof(IDetectChangesJob), detectChangesTask);
        detectChangesTask.Start(ReadDbTaskFactory.Scheduler);
    }

    private void StartFileHashJob(IJobContext context, DataBaseParseArgs parseArgs, Func<Task> continuation)
    {
        var job = _jobFactory.FileHashJobFactory(context, parseArgs.Workflows);
        var ct = context.CancellationToken;
        var args = new JobExecuteArgs<IReadOnlyCollection<FileHashResult>>
        {
            CancellationToken = ct,
            OnPartialResultAvailable = results =>
            {
                // Each partial hash result is written by its own task on the exclusive scheduler,
                // under the key the hash chain waits on.
                var writeTask = CreateJob(_jobFactory.HashWriteJobFactory(context, results), new JobExecuteArgs { CancellationToken = ct }, WriteDbTaskFactory);
                context.AddTask(nameof(IWriteFileHashJob), writeTask);
                writeTask.Start(WriteDbTaskFactory.Scheduler);
            }
        };
        var fileHashTask = CreateJobWithResults(job, args, HashTaskFactory);
        // Two stages: after hashing ends, wait for every hash-write task, then run continuation.
        fileHashTask.ContinueWith(context,
            () => Task.WhenAll(context.GetTasks(nameof(IWriteFileHashJob))).ContinueWith(context, continuation, JobRunnerExtensions.GetWaitTaskKey<IWriteFileHashJob>(), ct),
            JobRunnerExtensions.GetWaitTaskKey<IFileHashJob>(), ct);

        context.AddTask(nameof(IFileHashJob), fileHashTask);
        fileHashTask.Start(HashTaskFactory.Scheduler);
    }

    private void StartQueryJob<TArgs, TResult>(IDbQueryJob<TResult> job, TArgs parseArgs, IJobContext context)
        where TArgs : DataBaseParseArgs
    {
        var ct = context.CancellationToken;
        var args = new JobExecuteArgs<TResult>
        {
            CancellationToken = ct,
            OnPartialResultAvailable = content => { context.CallbackService.SendPartialResult(context, content); },
            OnProgressChanged = progress => { context.CallbackService.SendProgress(context, progress); }
        };
        var task = CreateJobWithResults(job, args, ReadDbTaskFactory);
        // Attaches the completion notice once the task has ended, so it fires at once, and only if
        // the query ran to completion.
        task.ContinueWith(_ => ContinueWithJobCompleted(task, context), ct);
        context.AddTask(nameof(IDbQueryJob<TResult>), task);
        // Starting is wrapped so it can run as the last step of an update chain instead of right
        // away.
        var startTask = new Func<Task>(() =>
        {
            task.Start(ReadDbTaskFactory.Scheduler);
            return task;
        });
        // The context takes its update type from the job, overwriting whatever was set before.
        context.UpdateRequiredType = job.UpdateRequiredType;
        if (job.UpdateRequiredType == UpdateRequiredType.Parse)
        {
            StartDetectChangesJob(context, parseArgs, startTask);
        }
        else if (job.UpdateRequiredType == UpdateRequiredType.Hash)
        {
            StartFileHashJob(context, parseArgs, startTask);
        }
        else
        {
            // No update needed, so the query starts at once; its task is already tracked in the
            // context.
            _ = startTask();
        }
    }

    private void StartActionAfterInit(Action action, IJobContext context)
    {
        var task = this.WaitInitialized(action, context.CancellationToken);
        // Shares the init key with the init task, so waiting on that key covers deferred actions
        // as well.
        context.AddTask(nameof(IInitJob), task);
        task.Start(ReadDbTaskFactory.Scheduler);
    }

    private void Dispose(bool disposing)
    {
        // Repeated calls return here, so the token source is disposed at most once.
        if (_isDisposed) return;
        _isDisposed = true;
        if (disposing)
        {
            _shutdown.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    private static int GetBatchSize(int workflowCount)
    {
        // Clamps a quarter of the workflow count to the range 2 to 8.
        return Math.Min(8, Math.Max(2, workflowCount / 4));
    }

    public delegate IJobRunner Factory();
}

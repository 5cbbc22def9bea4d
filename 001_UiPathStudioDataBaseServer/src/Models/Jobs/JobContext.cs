/*
 * Per-job state shared between the job runner and the job: identity, client name, response
 * callback, a cancellation source and a registry of tasks grouped by string key. All registry
 * access goes through one lock, and reads return array copies so callers can wait on them outside
 * the lock. Dispose releases the cancellation source and completes JobDone, which tells waiters
 * the job has ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.DataBaseServer.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class JobContext : IDisposableJobContext
{
    private readonly Dictionary<string, List<Task>> _jobTasks = new Dictionary<string, List<Task>>();
    private readonly object _tasksLock = new();
    private TaskCompletionSource<bool> _jobDone = new TaskCompletionSource<bool>();

    public delegate IDisposableJobContext Factory(Guid id, IDataBaseIpcResponseService callbackService, string clientFriendlyName);

    public JobContext(Guid id, IDataBaseIpcResponseService callbackService, string clientFriendlyName)
    {
        this.Id = id;
        this.ClientFriendlyName = clientFriendlyName;
        this.CallbackService = callbackService;
        this.CancellationTokenSource = new CancellationTokenSource();
        // Captured once, so reading the property never touches the source, whose Token getter
        // throws after Dispose.
        this.CancellationToken = this.CancellationTokenSource.Token;
    }

    public IDataBaseIpcResponseService CallbackService { get; }

    public CancellationToken CancellationToken { get; }

    public CancellationTokenSource CancellationTokenSource { get; }

    public string ClientFriendlyName { get; }

    public Guid Id { get; }

    public UpdateRequiredType UpdateRequiredType { get; set; } = default;

    public Task JobDone => this._jobDone.Task;

    public void AddTask(string key, Task jobTask)
    {
        lock (_tasksLock)
        {
            // The first task for a key creates its list; adding the same task twice stores it
            // twice.
            if (!this._jobTasks.TryGetValue(key, out var list))
            {
                list = new List<Task>();
                this._jobTasks.Add(key, list);
            }

            list.Add(jobTask);
        }
    }

    public void Dispose()
    {
        this.CancellationTokenSource.Dispose();
        // TrySetResult keeps a second Dispose from throwing on the completion source.
        this._jobDone.TrySetResult(true);
    }

    public Task[] GetAllTasks()
    {
        lock (_tasksLock)
        {
            return this._jobTasks.SelectMany(s => s.Value)
                .ToArray();
        }
    }

    public Task[] GetTasks(string key)
    {
        lock (_tasksLock)
        {
            if (this._jobTasks.TryGetValue(key, out var list))
            {
                return list.ToArray();
            }
        }
        // An unknown key gives an empty array, not null.
        return [];
    }

    public void RemoveAllTasks(string key)
    {
        lock (_tasksLock)
        {
            // Removing an absent key does nothing.
            this._jobTasks.Remove(key);
        }
    }
}

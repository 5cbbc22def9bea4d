// Stand-in for the platform's process helpers (UiPath.Studio.App.Processes): holds a named cross-process lock.
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.App.Processes;

public abstract class AccessLockService : IDisposable
{
    private static readonly TimeSpan RetryDelay = TimeSpan.FromMilliseconds(100);
    private readonly IMutexFactory _mutexFactory;
    private readonly Func<string> _lockNameProvider;
    private readonly object _sync = new();
    private IMutex _mutex;

    protected AccessLockService(IMutexFactory mutexFactory, Func<string> lockNameProvider)
    {
        _mutexFactory = mutexFactory;
        _lockNameProvider = lockNameProvider;
    }

    protected bool HasMutex
    {
        get
        {
            lock (_sync)
                return _mutex != null;
        }
    }

    /// <summary>Takes the lock, trying <paramref name="retryCount"/> times; with <paramref name="observe"/> only tells whether it is free.</summary>
    protected bool TryLock(bool observe, int retryCount)
    {
        for (var attempt = 0; attempt <= retryCount; attempt++)
        {
            lock (_sync)
            {
                if (_mutex != null)
                    return true;
                var mutex = _mutexFactory.Create(_lockNameProvider());
                if (mutex.TryAcquire())
                {
                    if (observe)
                        mutex.Dispose();
                    else
                        _mutex = mutex;
                    return true;
                }
            }

            if (attempt < retryCount)
                Thread.Sleep(RetryDelay);
        }

        return false;
    }

    protected void DisposeMutex()
    {
        lock (_sync)
        {
            _mutex?.Dispose();
            _mutex = null;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
            DisposeMutex();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

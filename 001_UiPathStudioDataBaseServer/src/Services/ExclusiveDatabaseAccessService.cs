/*
 * Provides reference-counted pausing of database access. The first PauseDatabaseAccess sets the
 * shared pause token, waits for every active job's JobDone task, then pauses the lock service.
 * Later pauses only raise the count. ResumeDatabaseAccess lowers the count and, when it reaches
 * zero, resumes the lock service and clears the pause. Every successful pause needs a matching
 * resume, and all count changes happen under _lockCountSync.
 */
using System.Collections.Concurrent;

using Nito.AsyncEx;

using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Services;

internal class ExclusiveDatabaseAccessService(IDbAccessLockService dbAccessLockService) : IExclusiveDatabaseAccessService
{
    private readonly PauseTokenSource _dbAccessPauseTokenSource = new PauseTokenSource();
    private readonly AsyncLock _lockCountSync = new AsyncLock();
    /// <summary>
    /// Number of pauses still in effect; zero means access is not paused.
    /// </summary>
    private int _lockCount;

    public async Task<bool> PauseDatabaseAccess(
        ConcurrentDictionary<Guid, IDisposableJobContext> activeJobs,
        CancellationToken ct = default)
    {
        using (await _lockCountSync.LockAsync(ct))
        {
            _lockCount++;
            // Only the change from 0 to 1 does the work. Later callers return true straight away
            // and add a level that needs its own resume.
            if (_lockCount == 1)
            {
                // 1. pause database access
                _dbAccessPauseTokenSource.IsPaused = true;
                // The scan restarts after each wait because the job dictionary can gain or lose
                // entries in the meantime.
                while (!ct.IsCancellationRequested)
                {
                    // If work is executing on the tread pool we need to wait until it completes
                    var maybeJobNotCompleted =
                        activeJobs.Values.FirstOrDefault(j => !j.JobDone.IsCompleted);
                    if (maybeJobNotCompleted is null)
                        break;

                    try
                    {
                        // A cancelled wait is swallowed here, and the loop condition then sees the
                        // cancellation and stops.
                        await maybeJobNotCompleted.JobDone.WaitAsync(ct);
                    }
                    catch (OperationCanceledException)
                    {
                        // alright
                    }
                }

                // On cancellation the count and flag are rolled back, so a later pause starts from
                // zero again; the lock service was never paused.
                if (ct.IsCancellationRequested)
                {
                    _lockCount--;
                    _dbAccessPauseTokenSource.IsPaused = false;

                    return false;
                }

                // 2. pause electron, frontend GUI connection
                dbAccessLockService.Pause();
            }
        }

        return true;
    }

    public async Task<bool> ResumeDatabaseAccess(CancellationToken ct = default)
    {
        using (await _lockCountSync.LockAsync(ct))
        {
            if (_lockCount == 0)
                throw new InvalidOperationException("Cannot resume: database was not paused");

            _lockCount--;
            if (_lockCount == 0)
            {
                // If Resume reports failure, the pause flag is still cleared and the count stays
                // lowered, but false is returned.
                if (!dbAccessLockService.Resume())
                {
                    _dbAccessPauseTokenSource.IsPaused = false;
                    return false;
                }

                _dbAccessPauseTokenSource.IsPaused = false;
            }
        }

        return true;
    }

    public async Task WaitWhilePausedAsync(CancellationToken ct = default)
    {
        PauseToken? pauseTokenOpt;
        using (await _lockCountSync.LockAsync(ct))
        {
            // Non-pausable; no need to hold "_lockCountSync" longer.
            pauseTokenOpt = _dbAccessPauseTokenSource.Token;
        }

        // The wait happens outside the lock so that pause and resume calls are not blocked by
        // waiters.
        await pauseTokenOpt.Value.WaitWhilePausedAsync(ct);
    }
}

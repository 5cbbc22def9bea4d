/*
 * Keeps the base lock on the database file held while open contexts hold leases: AcquireLease
 * takes the lock on the first lease and counts leases, and ReleaseLease counts down and, at zero,
 * starts a one-shot timer that drops the lock after LeaseExpiryDuration unless a new lease arrives
 * first. Pause drops the lock at once and records a guard deadline, which WaitForLock sleeps out
 * before retrying with the longer retry count. All lease state, including in the timer callback,
 * is read and changed under _leaseLock.
 */
using UiPath.Studio.App.Processes;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.DataBaseServer.LocalizationResources;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Exceptions;

namespace UiPath.Studio.DataBaseServer.DataAccess.Services
{
    public sealed class DbAccessLockService : AccessLockService, DataAccess.Interfaces.IDbAccessLockService
    {
        /// <summary>
        /// LockRetryCount is the retry count for normal lock attempts; PatientRetryCount is used by
        /// WaitForLock and by AcquireLease with patientWait.
        /// </summary>
        internal const int LockRetryCount = 50;
        internal const int PatientRetryCount = 300;
        internal const int LeaseRetryCount = 50;
        /// <summary>
        /// Example: if the last lease is released at time T and no lease is taken before T+500ms,
        /// the mutex is disposed at about T+500ms.
        /// </summary>
        internal static readonly TimeSpan LeaseExpiryDuration = TimeSpan.FromMilliseconds(500);
        private static readonly TimeSpan PauseGuardDuration = TimeSpan.FromMilliseconds(500);

        /// <summary>
        /// Zero means no pause is pending; WaitForLock reads this value and resets it to zero.
        /// </summary>
        private long _pausedUntilTicks; // Ticks recorded when a Pause expires.
        private int _leaseCount;               // Leases currently held by open contexts.
        private Timer _leaseTimer;                 // expires when the last context closes.
        private readonly object _leaseLock = new();

        public DbAccessLockService(IDbPathService dbPathService, IMutexFactory mutexFactory)
            : base(mutexFactory, () => dbPathService.DbFileName)
        {
        }

        public void Pause()
        {
            lock (_leaseLock)
            {
                // Force-release for maintenance, overriding any outstanding leases.
                CancelLeaseTimer();
                // Zeroing the count makes a later ReleaseLease from a context opened before the
                // pause return at its guard instead of starting a timer.
                _leaseCount = 0;
                _pausedUntilTicks = (DateTime.UtcNow + PauseGuardDuration).Ticks;
                DisposeMutex();
            }
        }

        public bool Resume() => TryLock(false, LockRetryCount);

        public bool WaitForLock()
        {
            TimeSpan wait;
            lock (_leaseLock)
            {
                // Example: Pause at T sets the deadline to T+500ms; WaitForLock at T+200ms sleeps
                // 300ms, while at T+600ms the wait is negative and it does not sleep.
                wait = _pausedUntilTicks > 0
                                ? new DateTime(_pausedUntilTicks, DateTimeKind.Utc) - DateTime.UtcNow
                                : TimeSpan.Zero;
                _pausedUntilTicks = 0;
            }
            if (wait > TimeSpan.Zero)
            {
                // The sleep happens outside _leaseLock, so lease calls and the timer callback are
                // not blocked while it runs.
                Thread.Sleep(wait);
            }
            return TryLock(false, PatientRetryCount);
        }

        public void AcquireLease(bool patientWait = false)
        {
            lock (_leaseLock)
            {
                // Cancelling the pending expiry keeps a still-held mutex alive for the new lease.
                CancelLeaseTimer();
                if (HasMutex)
                {
                    _leaseCount++;
                    return;
                }

                var retryCount = patientWait ? PatientRetryCount : LockRetryCount;
                // TryLock runs while holding _leaseLock, so other lease calls and the expiry
                // callback wait until it finishes retrying.
                if (!TryLock(observe: false, retryCount: retryCount))
                {
                    throw new DatabaseException(strings.DataBaseOpenedInAnotherProcessError, DatabaseException.Result.ConnectionFailure);
                }
                _leaseCount++;
            }
        }

        public void ReleaseLease()
        {
            lock (_leaseLock)
            {
                // Releases with no counted lease, such as those after Pause, are ignored so the
                // count never goes below zero.
                if (_leaseCount <= 0)
                {
                    return;
                }
                _leaseCount--;
                if (_leaseCount == 0)
                {
                    // The mutex stays held for LeaseExpiryDuration, so a context opened soon after
                    // can reuse it without locking again.
                    StartLeaseTimer();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_leaseLock)
                {
                    // Stops any pending expiry timer before the base class disposes.
                    CancelLeaseTimer();
                }
            }
            base.Dispose(disposing);
        }

        private void StartLeaseTimer()
        {
            CancelLeaseTimer();
            // An infinite period makes the timer fire once.
            _leaseTimer = new Timer(OnLeaseExpired, null, LeaseExpiryDuration, Timeout.InfiniteTimeSpan);
        }

        private void CancelLeaseTimer()
        {
            _leaseTimer?.Dispose();
            _leaseTimer = null;
        }

        private void OnLeaseExpired(object state)
        {
            lock (_leaseLock)
            {
                CancelLeaseTimer();
                // The count is checked again because a lease may have been acquired after the
                // timer fired but before this callback took the lock.
                if (_leaseCount == 0)
                {
                    DisposeMutex();
                }
            }
        }
    }
}

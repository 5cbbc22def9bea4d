/*
 * Opens database contexts one at a time: CreateContext first takes a lease on the file lock, then
 * serializes building the context through a one-slot semaphore, and gives the context a callback
 * that returns the lease when the context is disposed. Every failure path returns the lease before
 * rethrowing, so lease counts stay balanced.
 */
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.DataAccess.Services
{
    public sealed class DbService : IDbService
    {
        private readonly IDbPathService _dbPathService;
        private readonly DbServiceContext.Factory _dbServiceContextFactory;
        private readonly IDbAccessLockService _dbAccessLockService;
        private readonly SemaphoreSlim _createContextLock = new(1, 1);

        public DbService(IDbPathService dbPathService, IDbAccessLockService dbAccessLockService, DbServiceContext.Factory dbServiceContextFactory)
        {
            _dbPathService = dbPathService;
            _dbServiceContextFactory = dbServiceContextFactory;
            _dbAccessLockService = dbAccessLockService;
        }

        public IDbServiceContext CreateContext(bool readOnly)
        {
            _dbAccessLockService.AcquireLease();
            // Waits at most one minute; on timeout the lease taken above is returned before
            // throwing.
            if (!_createContextLock.Wait(TimeSpan.FromMinutes(1)))
            {
                _dbAccessLockService.ReleaseLease();
                throw new TimeoutException();
            }
            try
            {
                return _dbServiceContextFactory.Invoke(new(_dbPathService.DbFileName, LiteDB.ConnectionType.Direct, readOnly), () => _dbAccessLockService.ReleaseLease());
            }
            catch
            {
                _dbAccessLockService.ReleaseLease();
                throw;
            }
            finally
            {
                // The semaphore covers only building the context, not how long the context is
                // used.
                _createContextLock.Release();
            }
        }
    }
}

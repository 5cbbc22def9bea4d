/*
 * Ties a LiteDB transaction to a using scope: Commit and Dispose act only when this object began
 * the transaction. Dispose rolls back a transaction that is still open.
 */
using System;
using System.Runtime.CompilerServices;

using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;

namespace UiPath.Studio.DataBaseServer.DataAccess.Services;

internal class DbTransaction: IDbTransaction
{
    private readonly LiteDbContext _dbContext;
    private readonly bool _owned;
    private bool _open;
    private bool _disposed;
    public DbTransaction(LiteDbContext dbContext, bool owned)
    {
        this._dbContext = dbContext;
        this._owned = owned;
        this._open = true;
    }
    public void Commit()
    {
        // Commit runs once; after it, _open is false and Dispose skips the rollback.
        if (this._owned && this._open)
        {
            _dbContext.DataBase.Commit();
            _open = false;
        }
    }
    public void Dispose()
    {
        // Repeated Dispose calls return early, so a rollback happens at most once.
        if (_disposed)
            return;
        _disposed = true;

        GC.SuppressFinalize(this);

        if (_owned && this._open)
        {
            _dbContext.DataBase.Rollback();
            _open = false;
        }
    }
}

/*
 * Wraps one LiteDbContext and exposes typed delete, query, upsert, index and transaction calls.
 * Each call opens the collection named after the record type through ExecuteInCollectionContext
 * and runs one LiteDB operation on it. Dispose closes the wrapped context once and then runs the
 * onDispose callback, which DbService uses to return its lease.
 */
using System.Linq.Expressions;

using LiteDB;

using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;

namespace UiPath.Studio.DataBaseServer.DataAccess.Services;

public sealed class DbServiceContext : IDbServiceContext
{
    /// <summary>
    /// The signature matches the constructor; DbService calls it with the connection settings and
    /// its lease-release callback.
    /// </summary>
    public delegate IDbServiceContext Factory(LiteDbContext context, Action onDispose = null);

    private readonly LiteDbContext _context;
    private readonly Action _onDispose;
    private bool _isDisposed;

    public DbServiceContext(LiteDbContext context, Action onDispose = null)
    {
        _context = context;
        _onDispose = onDispose;
    }

    public int Delete<TRecord>(Expression<Func<TRecord, bool>> condition)
        => ExecuteInCollectionContext<TRecord, int>(collection => collection.DeleteMany(condition));

    public int DeleteAll<TRecord>()
        => ExecuteInCollectionContext<TRecord, int>(collection => collection.DeleteAll());

    public bool DeleteById<TRecord>(BsonValue id)
        => ExecuteInCollectionContext<TRecord, bool>(collection => collection.Delete(id));

    /// <summary>
    /// The query starts from the whole collection, and Build applies the caller's filters in the
    /// order they were added.
    /// </summary>
    public IEnumerable<TRecord> Find<TRecord>(CustomFindArgs<TRecord> args)
        => ExecuteInCollectionContext<TRecord, IEnumerable<TRecord>>(collection => args.Build(collection.Query()));

    public IEnumerable<TRecord> FindAll<TRecord>()
        => ExecuteInCollectionContext<TRecord, IEnumerable<TRecord>>(collection => collection.FindAll());

    public TRecord FindById<TRecord>(BsonValue id)
        => ExecuteInCollectionContext<TRecord, TRecord>(collection => collection.FindById(id));

    /// <summary>
    /// The always-true predicate returns the first stored document, or default when the collection
    /// is empty.
    /// </summary>
    public TRecord FirstOrDefault<TRecord>()
        => ExecuteInCollectionContext<TRecord, TRecord>(collection => collection.FindOne(c => true));

    /// <summary>
    /// A default record (null for reference types) deletes the document with the given id;
    /// otherwise the upsert takes the id from the record itself, and the id argument is not used.
    /// </summary>
    public bool InsertOrUpdate<TRecord>(TRecord record, BsonValue id)
        => ExecuteInCollectionContext<TRecord, bool>(collection => EqualityComparer<TRecord>.Default.Equals(record, default) ? collection.Delete(id) : collection.Upsert(record));

    public int InsertOrUpdateItems<TRecord>(IEnumerable<TRecord> records)
        => ExecuteInCollectionContext<TRecord, int>(collection => collection.Upsert(records));

    public bool EnsureIndex<TRecord, TIndex>(Expression<Func<TRecord, TIndex>> property, bool unique = false)
        => ExecuteInCollectionContext<TRecord, bool>(collection => collection.EnsureIndex(property, unique));

    /// <summary>
    /// The string is converted to a BsonExpression and parsed by LiteDB when it is cast.
    /// </summary>
    public bool EnsureIndex<TRecord>(string name,
                              string expression,
                              bool unique =
false) => ExecuteInCollectionContext<TRecord, bool>(collection => collection.EnsureIndex(name, (BsonExpression)expression, unique));

    /// <summary>
    /// LiteDB's BeginTrans returns false when this thread already has an open transaction, so the
    /// wrapper is then not the owner and leaves that transaction alone.
    /// </summary>
    public IDbTransaction BeginTrans()
    {
        var owned = _context.DataBase.BeginTrans();
        return new DbTransaction(_context, owned);
    }

    private TResult ExecuteInCollectionContext<TRecord, TResult>(Func<ILiteCollection<TRecord>, TResult> func) => _context.DataBase.ExecuteInCollectionContext(func);

    public void Dispose()
    {
        // A second Dispose is a no-op, so the callback, and with it the lease release, runs only
        // once.
        if (_isDisposed)
        {
            return;
        }
        _isDisposed = true;
        // The finally block runs the callback even if closing the wrapped context throws.
        try
        {
            _context.Dispose();
        }
        finally
        {
            _onDispose?.Invoke();
        }
    }
}

/*
 * Typed access to the open LiteDB database, with BsonValue ids and expression-tree filters.
 * Indexes can be added by property expression, or by a name and an expression string. BeginTrans
 * groups writes that must commit together.
 */
using System.Linq.Expressions;
using LiteDB;

namespace UiPath.Studio.DataBaseServer.DataAccess.Interfaces;

/// <summary>An open database: one collection per record type, named after the type.</summary>
public interface IDbServiceContext : IDisposable
{
    int Delete<TRecord>(Expression<Func<TRecord, bool>> condition);

    int DeleteAll<TRecord>();

    bool DeleteById<TRecord>(BsonValue id);

    IEnumerable<TRecord> Find<TRecord>(CustomFindArgs<TRecord> args);

    IEnumerable<TRecord> FindAll<TRecord>();

    TRecord FindById<TRecord>(BsonValue id);

    TRecord FirstOrDefault<TRecord>();

    bool InsertOrUpdate<TRecord>(TRecord record, BsonValue id);

    int InsertOrUpdateItems<TRecord>(IEnumerable<TRecord> records);

    bool EnsureIndex<TRecord, TIndex>(Expression<Func<TRecord, TIndex>> property, bool unique = false);

    bool EnsureIndex<TRecord>(string name, string expression, bool unique = false);

    IDbTransaction BeginTrans();
}

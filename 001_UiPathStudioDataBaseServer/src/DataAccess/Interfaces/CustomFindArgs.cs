/*
 * Collects query steps and applies them to a LiteDB queryable supplied later, in the order they
 * were added; Build feeds each filter the previous result and enumerates the final query.
 */
using System.Linq.Expressions;

using LiteDB;

namespace UiPath.Studio.DataBaseServer.DataAccess.Interfaces;

public sealed class CustomFindArgs<TRecord>
{
    private readonly List<Func<ILiteQueryable<TRecord>, ILiteQueryable<TRecord>>> _filters = new(2);

    public void AddFilter(Func<ILiteQueryable<TRecord>, ILiteQueryable<TRecord>> filter) => _filters.Add(filter);

    public IEnumerable<TRecord> Build(ILiteQueryable<TRecord> starter)
    {
        var query = starter;
        foreach (var filter in _filters)
        {
            query = filter(query);
        }
        return query.ToEnumerable();
    }
}

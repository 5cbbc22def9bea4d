/*
 * Finds records containing references to the given object ids. A null id array means every
 * reference matches. An empty array means none match, so no records are returned. Each record is
 * kept if any of its references matches, and its result lists only those references.
 */
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class QueryObjectReferencesJob : QueryReferenceJobBase<QueryObjectReferencesArgs,
    QueryObjectReferencesResult, ObjectReferenceDbRecord>, IDbQueryJob<QueryObjectReferencesResult>
{
    public delegate IDbQueryJob<QueryObjectReferencesResult> Factory(IJobContext context,
        QueryObjectReferencesArgs queryArgs);

    private readonly string[] _references;
    private readonly bool _shouldQueryAll;

    public QueryObjectReferencesJob(IJobContext context, QueryObjectReferencesArgs queryArgs, IDbService database,
        IDbPathService dbPathService) : base(context, queryArgs, database, dbPathService)
    {
        // QueryArgs is already available here, so the id list and the query-all flag are fixed
        // when the job is constructed, not when it is executed.
        _references = QueryArgs.References;
        _shouldQueryAll = _references == null;
    }

    protected override QueryObjectReferencesResult CreateResult(ObjectReferenceDbRecord record)
    {
        return new QueryObjectReferencesResult
        {
            References = record.References.Where(FilterReference).ToList(),
            InvokerFileName = record.InvokerFileName
        };
    }

    protected override bool FilterResult(ObjectReferenceDbRecord record) => record.References.Any(FilterReference);

    private bool FilterReference(ObjectReference r)
    {
        // Contains does a linear scan of the id array for each reference. When _shouldQueryAll is
        // true, the array is never read.
        return _shouldQueryAll || _references.Contains(r.ObjectId);
    }
}

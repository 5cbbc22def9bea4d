/*
 * Returns every package binding reference record with all of its references. FilterResult accepts
 * every record, and this job adds no query filter of its own, so only the filtering of the shared
 * reference-query base applies.
 */
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class QueryPackageBindingReferencesJob : QueryReferenceJobBase<QueryPackageBindingReferencesArgs,
    QueryPackageBindingReferencesResult, PackageBindingReferenceDbRecord>, IDbQueryJob<QueryPackageBindingReferencesResult>
{
    public delegate IDbQueryJob<QueryPackageBindingReferencesResult> Factory(IJobContext context,
        QueryPackageBindingReferencesArgs queryArgs);

    public QueryPackageBindingReferencesJob(IJobContext context, QueryPackageBindingReferencesArgs queryArgs,
        IDbService database, IDbPathService dbPathService) : base(context, queryArgs, database, dbPathService)
    {
    }

    /// <summary>
    /// The record's References value is assigned as it is, without the ToList call used by the
    /// other reference jobs.
    /// </summary>
    protected override QueryPackageBindingReferencesResult CreateResult(PackageBindingReferenceDbRecord record)
    {
        return new QueryPackageBindingReferencesResult
        {
            References = record.References,
            InvokerFileName = record.InvokerFileName
        };
    }

    /// <summary>
    /// Accepting every record means the result count equals the number of records the base query
    /// returns.
    /// </summary>
    protected override bool FilterResult(PackageBindingReferenceDbRecord record)
    {
        return true;
    }
}

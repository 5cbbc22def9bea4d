/*
 * Returns every file reference record the base query yields, with all of its references. It shares
 * the record type with the file-references query but applies no per-file match.
 */
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class QueryReferencedFilesJob : QueryReferenceJobBase<QueryReferencedFilesArgs,
    QueryReferencedFilesResult, FileReferenceDbRecord>, IDbQueryJob<QueryReferencedFilesResult>
{
    public delegate IDbQueryJob<QueryReferencedFilesResult> Factory(IJobContext context,
        QueryReferencedFilesArgs queryArgs);

    public QueryReferencedFilesJob(IJobContext context, QueryReferencedFilesArgs queryArgs, IDbService database,
        IDbPathService dbPathService) : base(context, queryArgs, database, dbPathService)
    {
    }

    /// <summary>
    /// ToList gives the result its own list, so later changes to that list do not touch
    /// record.References.
    /// </summary>
    protected override QueryReferencedFilesResult CreateResult(FileReferenceDbRecord record)
    {
        return new QueryReferencedFilesResult
        {
            References = record.References.ToList(),
            InvokerFileName = record.InvokerFileName
        };
    }

    /// <summary>
    /// No record is excluded here, so any narrowing comes only from the shared base query.
    /// </summary>
    protected override bool FilterResult(FileReferenceDbRecord record)
    {
        return true;
    }
}

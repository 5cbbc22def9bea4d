/*
 * Finds records whose references point at one requested file. Execute converts the requested file
 * name into a file id through the path service, and each reference is compared to that id using
 * path equality. A record is kept only if at least one reference matches, and its result lists
 * only the matching references.
 */
using UiPath.Shared.Extensions;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class QueryFileReferencesJob : QueryReferenceJobBase<QueryFileReferencesArgs,
    QueryFileReferencesResult, FileReferenceDbRecord>, IDbQueryJob<QueryFileReferencesResult>
{
    public delegate IDbQueryJob<QueryFileReferencesResult> Factory(IJobContext context, QueryFileReferencesArgs queryArgs);

    private string _fileId;

    public QueryFileReferencesJob(IJobContext context, QueryFileReferencesArgs queryArgs, IDbService database,
        IDbPathService dbPathService) : base(context, queryArgs, database, dbPathService)
    {
    }

    public override void Execute(IJobExecuteArgs<QueryFileReferencesResult> args)
    {
        // The id must be set before base.Execute, since FilterResult and CreateResult compare
        // against it.
        _fileId = _dbPathService.GetFileId(QueryArgs.ReferencedFileName);
        base.Execute(args);
    }

    protected override bool FilterResult(FileReferenceDbRecord record)
    {
        return record.References.Any(r => r.ReferencedFileName.IsPathEqual(_fileId));
    }

    /// <summary>
    /// This repeats FilterResult's predicate, so a kept record always has at least one reference in
    /// its result.
    /// </summary>
    protected override QueryFileReferencesResult CreateResult(FileReferenceDbRecord record)
    {
        return new QueryFileReferencesResult
        {
            References = record.References.Where(r => r.ReferencedFileName.IsPathEqual(_fileId)).ToList(),
            InvokerFileName = record.InvokerFileName
        };
    }
}

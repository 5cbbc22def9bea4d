/*
 * Looks up the stored hashes for a list of workflow files and reports each one as soon as it is
 * read. One database context is opened for the whole query and shared by parallel per-file
 * lookups. Each path is mapped to a record id, the record is fetched by that id, and its name and
 * hash go to the partial-result callback. A failure for one file is traced and skipped, so the
 * callback only receives files that were read successfully.
 */
using LiteDB;
using UiPath.Shared;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class QueryFileHashJob : JobBase, IDbQueryJob<QueryFileHashResult>
{
    public delegate IDbQueryJob<QueryFileHashResult> Factory(IJobContext context, QueryFileHashArgs queryArgs);

    private readonly IDbPathService _dbPathService;

    private readonly IDbService _dbService;

    private readonly IReadOnlyCollection<string> _fileList;

    public QueryFileHashJob(IJobContext context, QueryFileHashArgs queryArgs, IDbService dbService,
        IDbPathService dbPathService) : base(context)
    {
        _dbService = dbService;
        _fileList = queryArgs.Workflows;
        _dbPathService = dbPathService;
    }

    public UpdateRequiredType UpdateRequiredType => UpdateRequiredType.Hash;

    public void Execute(IJobExecuteArgs<QueryFileHashResult> args)
    {
        // The context is disposed only after Parallel.ForEach returns, which happens once every
        // iteration has finished.
        using var dbContext = _dbService.CreateContext(true);
        // Results arrive in no fixed order and possibly on several threads at once, so the
        // callback must tolerate concurrent calls.
        Parallel.ForEach(_fileList,
            file =>
            {
                try
                {
                    var fileId = _dbPathService.GetFileId(file);
                    // LiteDB returns null when no record has this id, so the property access below
                    // throws and the file is traced rather than reported.
                    var record = dbContext.FindById<FileHashDbRecord>(new BsonValue(fileId));
                    args.OnPartialResultAvailable(new QueryFileHashResult
                    {
                        FileName = record.FileName,
                        Hash = record.Hash
                    });
                }
                catch (Exception ex)
                {
                    ex.Trace(nameof(QueryFileHashJob));
                }
            });
    }
}

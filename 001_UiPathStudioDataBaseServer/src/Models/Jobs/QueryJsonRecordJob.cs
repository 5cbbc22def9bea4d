/*
 * Looks up stored JSON records by key and streams each one to the caller as its own partial
 * result. One database context, opened with CreateContext(true), serves all keys and is disposed
 * once every key has been read. Duplicate keys produce duplicate results, and an empty key list
 * produces none.
 */
using UiPath.Studio.DataBaseServer.DataAccess;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class QueryJsonRecordJob : JobBase, IDbQueryJob<QueryJsonRecordResult>
{
    public delegate IDbQueryJob<QueryJsonRecordResult> Factory(IJobContext context, QueryJsonRecordArgs queryArgs);

    private readonly IDbService _dataBase;

    public QueryJsonRecordJob(IJobContext context,
        QueryJsonRecordArgs queryArgs,
        IDbService dataBase) : base(context)
    {
        QueryArgs = queryArgs;
        _dataBase = dataBase;
    }

    public QueryJsonRecordArgs QueryArgs { get; }

    /// <summary>
    /// The value is a fixed constant and does not depend on the query arguments.
    /// </summary>
    public UpdateRequiredType UpdateRequiredType => UpdateRequiredType.Parse;

    public void Execute(IJobExecuteArgs<QueryJsonRecordResult> args)
    {
        using (var db = _dataBase.CreateContext(true))
        {
            foreach (var key in QueryArgs.Keys)
            {
                foreach (var record in db.FindJsonRecordsByKey(key))
                {
                    // The callback is invoked directly, without a null check, so this job requires
                    // one. Results arrive one record at a time rather than as a batch.
                    args.OnPartialResultAvailable(new()
                    {
                        FileName = record.FileName,
                        Key = record.Key,
                        JsonValue = record.JsonValue
                    });
                }
            }
        }
    }
}

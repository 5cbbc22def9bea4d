/*
 * Writes a batch of file hash results to the database as one job. Each result is turned into a
 * database record by the record factory, and all the records are inserted or updated through a
 * single context. Any exception is traced and swallowed, so a failed write never reaches the
 * caller of Execute.
 */
using UiPath.Shared;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class HashWriteJob : JobBase, IWriteFileHashJob
{
    public delegate IWriteFileHashJob Factory(IJobContext context, IEnumerable<FileHashResult> fileHashResults);

    private readonly IDbService _dataBase;
    private readonly IDbRecordFactory _dbRecordFactory;

    private readonly IEnumerable<FileHashResult> _fileHashResults;

    public HashWriteJob(IJobContext context, IEnumerable<FileHashResult> fileHashResults, IDbService dataBase,
        IDbRecordFactory dbRecordFactory) : base(context)
    {
        _fileHashResults = fileHashResults;
        _dataBase = dataBase;
        _dbRecordFactory = dbRecordFactory;
    }

    public override void Execute(IJobExecuteArgs args)
    {
        try
        {
            using var dbContext = _dataBase.CreateContext(false);
            // Select is lazy, so the factory runs only while InsertOrUpdateItems enumerates,
            // inside the context's using scope.
            var fileHashDbRecords = _fileHashResults.Select(_dbRecordFactory.CreateFileHashRecord);
            dbContext.InsertOrUpdateItems(fileHashDbRecords);
        }
        catch (Exception ex)
        {
            ex.Trace(nameof(HashWriteJob));
        }
    }
}

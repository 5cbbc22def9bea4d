/*
 * Finds which files in a list have changed since their stored hash record and reports them with
 * fresh hash data. Execute opens a read-only database context, picks a record lookup strategy,
 * then hashes the files in parallel, comparing each against its stored write time and hash.
 * Changed or unknown files become TResult entries collected in a locked list. The whole list is
 * sent in one OnPartialResultAvailable call once every file is done, and files that throw are
 * traced and left out.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow;
using UiPath.WorkflowProcessor.Common.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public class FileHashJobBase<TResult, TRecord> : JobBase, IFileHashJobBase<TResult>
    where TResult : FileHashResult, new()
    where TRecord : FileHashDbRecord
{
    private readonly IDbPathService _dbPathService;
    private readonly IDbService _dbService;
    private readonly IReadOnlyCollection<string> _fileList;
    private readonly IFileSystem _fileSystem;
    private readonly System.Func<IXamlHashingService> _xamlHashingServiceFactory;

    protected FileHashJobBase(
        IJobContext context, 
        IReadOnlyCollection<string> fileList, 
        IDbService dbService,
        IDbPathService dbPathService,
        IFileSystem fileSystem,
        System.Func<IXamlHashingService> xamlHashingServiceFactory)
        : base(context)
    {
        _fileList = fileList;
        _dbService = dbService;
        _dbPathService = dbPathService;
        _fileSystem = fileSystem;
        _xamlHashingServiceFactory = xamlHashingServiceFactory;
    }

    public void Execute(IJobExecuteArgs<IReadOnlyCollection<TResult>> args)
    {
        // Results are added in the order the threads finish, not in the order of the input list.
        List<TResult> results = new();
        // The context is disposed when Execute returns, which is after Parallel.ForEach has
        // finished, so no lookup outlives it.
        using var dbContext = _dbService.CreateContext(readOnly: true);

        var getRecord = this.GetReadRecordStrategy(dbContext);
        Parallel.ForEach(_fileList, file =>
        {
            // Each file gets its own hashing service from the factory instead of sharing one
            // across parallel workers.
            var xamlHashingService = _xamlHashingServiceFactory();
            try
            {
                var existing = getRecord(_dbPathService.GetFileId(file));
                var fileLastWriteTimeUtc = _fileSystem.FileInfo.New(file).LastWriteTimeUtc.Ticks;
                IReadOnlyCollection<byte> hash;
                if (existing is not null)
                {
                    // A write time equal to the stored one means the file is taken as unchanged
                    // and is not hashed at all.
                    if (fileLastWriteTimeUtc == existing.LastWriteTimeUtcTicks)
                    {
                        return;
                    }

                    hash = xamlHashingService.ComputeHash(file);
                    // A null stored hash counts as empty.
                    var existingHash = existing.Hash ?? System.Array.Empty<byte>();
                    // Equal hashes skip the file only when both are non-empty. If either hash is
                    // empty the file is reported, even when both are empty.
                    if (hash.Count > 0 && existingHash.Length > 0 && hash.SequenceEqual(existingHash))
                    {
                        return;
                    }
                }
                else
                {
                    hash = xamlHashingService.ComputeHash(file);
                }

                var result = new TResult
                {
                    FileName = file,
                    LastWriteTimeUtcTicks = fileLastWriteTimeUtc,
                    Hash = hash.ToArray()
                };

                // Parallel.ForEach workers add concurrently and List is not thread-safe, hence the
                // lock.
                lock (results)
                {
                    results.Add(result);
                }
            }
            catch (System.Exception ex)
            {
                ex.Trace("FileHashJobBase<TResult, TRecord>");
            }
        });

        // Sent as a single batch, even when the list is empty.
        args.OnPartialResultAvailable(results);
    }

    private System.Func<string, TRecord> GetReadRecordStrategy(IDbServiceContext dbContext)
    {
        // With fewer than 10 files, for example 9, each lookup is a direct FindById query.
        System.Func<string, TRecord> knownStrategy = (string id) => dbContext.FindById<TRecord>(id);
        if (_fileList.Count < 10)
        {
            return knownStrategy;
        }
        
        // From 10 files up, all records are read once into a dictionary keyed by FileName, and the
        // id from GetFileId is matched against those keys. A null FindAll result gives an empty
        // dictionary.
        var existingRecords = (dbContext.FindAll<TRecord>() ?? []).ToDictionary(p => p.FileName, p => p);
        knownStrategy = (string id) =>
        {
            existingRecords.TryGetValue(id, out var existing);
            return existing;
        };

        return knownStrategy;
    }
}

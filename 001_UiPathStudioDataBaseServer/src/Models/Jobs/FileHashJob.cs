/*
 * Plain file-hash job that runs FileHashJobBase with the base FileHashResult and FileHashDbRecord
 * types. Unchanged files are skipped, and the rest are reported with their new hash and write
 * time.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow;
using UiPath.WorkflowProcessor.Common.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class FileHashJob : FileHashJobBase<FileHashResult, FileHashDbRecord>, IFileHashJob
{
    /// <summary>
    /// Callers supply only the context and the file list; the database, path, file system and
    /// hashing parameters are outside the delegate.
    /// </summary>
    public delegate IFileHashJob Factory(IJobContext context, IReadOnlyCollection<string> fileList);

    public FileHashJob(IJobContext context,
        IReadOnlyCollection<string> fileList,
        IDbService dbService,
        IDbPathService dbPathService,
        IFileSystem fileSystem,
        Func<IXamlHashingService> xamlHashingServiceFactory)
        : base(context, fileList, dbService, dbPathService, fileSystem, xamlHashingServiceFactory)
    {
    }
}

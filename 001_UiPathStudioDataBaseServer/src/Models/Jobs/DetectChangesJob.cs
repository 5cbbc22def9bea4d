/*
 * Specializes the shared file-hash job for change detection. DetectChangesJob runs FileHashJobBase
 * with DetectChangesResult results and DetectChangesDbRecord stored records, and adds no logic of
 * its own. DetectChangesResult extends the hash result with a parse-error flag.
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

public sealed class DetectChangesJob : FileHashJobBase<DetectChangesResult, DetectChangesDbRecord>, IDetectChangesJob
{
    /// <summary>
    /// The delegate takes only the context and the file list; the other four constructor parameters
    /// are not part of it.
    /// </summary>
    public delegate IDetectChangesJob Factory(IJobContext context, IReadOnlyCollection<string> fileList);

    public DetectChangesJob(
        IJobContext context, 
        IReadOnlyCollection<string> fileList,
        IDbService dbService, 
        IDbPathService dbPathService,
        IFileSystem fileSystem,
        Func<IXamlHashingService> xamlHashingServiceFactory) :
        base(context, fileList, dbService, dbPathService, fileSystem, xamlHashingServiceFactory)
    {
    }
}

public sealed class DetectChangesResult : FileHashResult, ICopyFrom<DetectChangesResult>
{
    /// <summary>
    /// FileHashJobBase never sets this flag, so every result built there carries false.
    /// </summary>
    public bool HasParseError { get; set; }

    public void CopyFrom(DetectChangesResult other)
    {
        // The base copies file name, write time and hash before the flag is added.
        base.CopyFrom(other);
        this.HasParseError = other.HasParseError;
    }
}

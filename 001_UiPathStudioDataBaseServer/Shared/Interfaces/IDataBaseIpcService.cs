using UiPath.Studio.DataBaseServer.Ipc.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.DataBaseServer.Shared.Interfaces;

/// <summary>
/// The server's IPC contract. Each job method answers true once the job is accepted; its results reach the
/// client later through <see cref="IDataBaseIpcCallback"/>.
/// </summary>
public interface IDataBaseIpcService : IIpcHandshake
{
    Task<bool> Init(Guid jobId, DataBaseServerInitArgs args);

    Task<bool> Parse(Guid jobId, DataBaseParseArgs args);

    Task<bool> Query(Guid jobId, DataBaseParseArgs args);

    Task<bool> QueryWithWrappedArgs(Guid jobId, DatabaseArgsIpcWrapper wrapper);

    Task<bool> Cancel(Guid jobId);

    Task<bool> CancelAll();

    Task<bool> PauseDatabaseAccess(CancellationToken ct = default);

    Task<bool> ResumeDatabaseAccess(CancellationToken ct = default);
}

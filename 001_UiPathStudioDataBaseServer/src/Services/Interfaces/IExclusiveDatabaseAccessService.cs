using System.Collections.Concurrent;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

/// <summary>Hands the database file to another process: pause waits for the active jobs and holds new ones until resume.</summary>
public interface IExclusiveDatabaseAccessService
{
    Task<bool> PauseDatabaseAccess(ConcurrentDictionary<Guid, IDisposableJobContext> activeJobs, CancellationToken ct = default);

    Task<bool> ResumeDatabaseAccess(CancellationToken ct = default);

    Task WaitWhilePausedAsync(CancellationToken ct = default);
}

using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Shared.Interfaces;

/// <summary>A client's access to the database server.</summary>
public interface IDataBaseAdapter
{
    /// <summary>Connects to the server serving <paramref name="endpoint"/> and makes the handshake.</summary>
    Task ConnectToServer(string endpoint, string friendlyName);
}

/// <summary>The database server's jobs, as a client sees them. The analyzer runs none.</summary>
public interface IDataBaseService
{
}

/// <summary>The database server's queries, as a client sees them.</summary>
public interface IDataBaseQueryService
{
    /// <summary>Runs the query <paramref name="args"/> and gives its results once the server has sent them all.</summary>
    Task<IReadOnlyCollection<T>> Query<T>(DataBaseParseArgs args, CancellationToken ct = default);
}

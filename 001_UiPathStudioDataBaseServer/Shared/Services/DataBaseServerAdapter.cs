using UiPath.Studio.DataBaseServer.Shared.Interfaces;

namespace UiPath.Studio.DataBaseServer.Shared.Services;

/// <summary>The client adapter of the database server, registered by the analyzer; no caller uses it yet.</summary>
public sealed class DataBaseServerAdapter : IDataBaseAdapter, IDataBaseService, IDataBaseQueryService
{
}

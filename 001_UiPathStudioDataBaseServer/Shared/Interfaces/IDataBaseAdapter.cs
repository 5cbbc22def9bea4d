namespace UiPath.Studio.DataBaseServer.Shared.Interfaces;

/// <summary>A client's access to the database server. Registered by the analyzer; no caller uses it yet.</summary>
public interface IDataBaseAdapter
{
}

/// <summary>The database server's jobs, as a client sees them.</summary>
public interface IDataBaseService
{
}

/// <summary>The database server's queries, as a client sees them.</summary>
public interface IDataBaseQueryService
{
}

namespace UiPath.Studio.DataBaseServer.DataAccess.Interfaces;

public interface IDbService
{
    /// <summary>Opens the project's database; read-only unless asked otherwise.</summary>
    IDbServiceContext CreateContext(bool readOnly = true);
}

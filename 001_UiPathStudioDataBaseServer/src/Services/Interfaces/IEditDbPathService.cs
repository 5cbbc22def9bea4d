/*
 * A path service whose database file name and project folder can be set.
 */
namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

public interface IEditDbPathService : IDbPathService
{
    void SetDbFileName(string dbFolder);

    string SetProjectFolder(string projectFolder);
}

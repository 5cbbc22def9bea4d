namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

public interface IEditDbPathService : IDbPathService
{
    void SetDbFileName(string fileName);

    string SetProjectFolder(string projectFolder);
}

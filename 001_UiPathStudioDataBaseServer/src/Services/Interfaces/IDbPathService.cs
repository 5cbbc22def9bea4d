using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

/// <summary>The open project's folder and database file, and the file ids (project-relative paths) of its workflows.</summary>
public interface IDbPathService
{
    string DbFileName { get; }

    string ProjectFolder { get; }

    string GetDbFolder();

    string GetFileId(string fileName);

    string GetFileIdFromExpression(IMemberModel model);

    IDisposable BeginProjectDirectoryEnvironment();
}

// Stand-in for the platform's shared services (UiPath.Studio.Shared.Services.Interfaces).
namespace UiPath.Studio.Shared.Services.Interfaces;

public interface IProjectPathsService
{
    /// <summary>The project's folder for local, machine-specific data.</summary>
    string GetLocalStoragePath(string projectFolder, string callerName);
}

public interface IFileService
{
}

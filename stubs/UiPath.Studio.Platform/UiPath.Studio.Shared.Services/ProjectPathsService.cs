// Stand-in for the platform's shared services (UiPath.Studio.Shared.Services).
using UiPath.Studio.Shared.Services.Interfaces;

namespace UiPath.Studio.Shared.Services;

public sealed class ProjectPathsService : IProjectPathsService
{
    public string GetLocalStoragePath(string projectFolder, string callerName) => Path.Combine(projectFolder, ".local");
}

/// <summary>Registered only: no job calls it.</summary>
public sealed class FileService : IFileService
{
}

/// <summary>Registered only: no job calls it.</summary>
public sealed class FileSystemService : UiPath.Studio.Shared.Interfaces.IFileSystemService
{
}

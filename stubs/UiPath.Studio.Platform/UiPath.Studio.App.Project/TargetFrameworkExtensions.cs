// Stand-in for the designer's target-framework helpers (UiPath.Studio.App.Project).
using System.IO.Abstractions;
using UiPath.Project;

namespace UiPath.Studio.App.Project;

public static class TargetFrameworkExtensions
{
    /// <summary>
    /// The folder that holds the programs built for <paramref name="targetFramework"/>: a sub-folder of
    /// <paramref name="baseDirectory"/> named after it where there is one, else the folder itself.
    /// </summary>
    public static string GetTargetBinDirectory(this TargetFramework targetFramework, IFileSystem fileSystem, string baseDirectory)
    {
        var directory = fileSystem.Path.Combine(baseDirectory, targetFramework.ToString());
        return fileSystem.Directory.Exists(directory) ? directory : baseDirectory;
    }
}

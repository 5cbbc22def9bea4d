// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared.Utilities).
using System.IO.Abstractions;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Ipc.Shared.Utilities;

public static class CommandLineUtils
{
    /// <summary>
    /// The service executable <paramref name="exeName"/> in <paramref name="directory"/>: the .exe on Windows,
    /// elsewhere its .dll (run with dotnet); null when it is not there.
    /// </summary>
    public static string GetExeOrPortableCommandLinePath(IFileSystem fileSystem, string directory, string exeName)
    {
        var path = fileSystem.Path.Combine(directory, exeName);
        if (!PortableUtils.IsWindows)
            path = fileSystem.Path.ChangeExtension(path, ".dll");
        return fileSystem.File.Exists(path) ? path : null;
    }
}

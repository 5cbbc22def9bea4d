/*
 * Reports the running program's version from the file version of the entry assembly, or from this
 * assembly when there is no entry assembly.
 */
using System.Diagnostics;
using System.Reflection;

namespace UiPath.Studio.Analyzer.Service;
internal sealed class ApplicationInfoService : IApplicationInfoService
{
    public ApplicationInfoService()
    {
        var fileVersionInfo = FileVersionInfo.GetVersionInfo((Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).Location);

        CurrentVersion = new Version(fileVersionInfo.FileVersion!);
    }

    public Version CurrentVersion { get; }
}

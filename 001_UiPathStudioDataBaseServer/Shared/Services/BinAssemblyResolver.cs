/*
 * Answers failed assembly loads by looking for the DLL by simple name, first in the app folder and
 * then in the folders of assemblies loaded from disk; Enable hooks this only once.
 */
using System.Reflection;
using UiPath.Studio.DataBaseServer.Shared.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Shared.Services;

public sealed class BinAssemblyResolver : IBinAssemblyResolver
{
    private int _enabled;

    public void Enable()
    {
        if (Interlocked.Exchange(ref _enabled, 1) == 0)
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
    }

    private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        var fileName = new AssemblyName(args.Name).Name + ".dll";
        var folders = AppDomain.CurrentDomain.GetAssemblies()
            .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
            .Select(a => Path.GetDirectoryName(a.Location))
            .Prepend(AppContext.BaseDirectory)
            .Distinct();
        var path = folders.Select(f => Path.Combine(f, fileName)).FirstOrDefault(File.Exists);
        // Null when no folder has the file, so the load fails as usual.
        return path == null ? null : Assembly.LoadFrom(path);
    }
}

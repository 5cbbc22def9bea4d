/*
 * Loads rule assemblies into a collectible AssemblyLoadContext so they can be unloaded later. The
 * base class scans directories and calls LoadAssembly for each path. Reset unloads the current
 * context and starts a new one, and Dispose does the same.
 */
using System.IO.Abstractions;
using System.Reflection;
using System.Runtime.Loader;
using UiPath.Shared;
using UiPath.Studio.Analyzer.AssemblyLoading;
using Exception = System.Exception;

namespace UiPath.Studio.Analyzer.Rules.Loading;

public sealed class LocalAnalyzerDirectoryAssemblyLoader : DirectoryAssemblyLoaderBase, ILocalAnalyzerDirectoryAssemblyLoader
{
    /// <summary>
    /// Uses collectible AssemblyLoadContext to be able to unload and reload the rules assemblies
    /// </summary>
    private static AssemblyLoadContext CreateContext()
    {
        return new AssemblyLoadContext(nameof(LocalAnalyzerDirectoryAssemblyLoader), isCollectible: true);
    }

    private AssemblyLoadContext _rulesLoadContext = CreateContext();

    public void Reset()
    {
        try
        {
            // Unload only starts unloading; the context is collected once nothing still references
            // its assemblies.
            _rulesLoadContext.Unload();
        }
        catch (Exception e)
        {
            e.Trace();
        }

        // Runs even when Unload threw, so later loads still get a fresh context.
        _rulesLoadContext = CreateContext();
    }

    protected override Assembly LoadAssembly(string assemblyPath) => _rulesLoadContext.LoadFromAssemblyPath(assemblyPath);

    public LocalAnalyzerDirectoryAssemblyLoader(IFileSystem fileSystem)
        : base(fileSystem)
    {
    }

    public void Dispose()
    {
        // Leaves a new, empty context in place rather than none.
        Reset();
    }
}

/*
 * Finds assemblies under a directory tree that reference the analyzer API assembly, and hands each
 * one to a subclass to load. Each file is first read through a MetadataLoadContext, which inspects
 * its references without running it. Errors are written to Trace rather than thrown.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using System.Reflection;
using System.Runtime.InteropServices;
using UiPath.Shared;

namespace UiPath.Studio.Analyzer.AssemblyLoading;

public abstract class DirectoryAssemblyLoaderBase
{
    private readonly IFileSystem _fileSystem;
    /// <summary>
    /// This short name is compared against each candidate's referenced assembly names.
    /// </summary>
    private readonly string ApiAssemblyName = AssemblyNameCache.GetCachedShortName(typeof(Studio.Activities.Api.Analyzer.IAnalyzerConfigurationService).Assembly);

    protected DirectoryAssemblyLoaderBase(IFileSystem fileSystem) => _fileSystem = fileSystem;

    public IReadOnlyCollection<Assembly> GetAssemblies(string path, string? fileFilter = null)
    {
        var allAssemblies = new List<Assembly>();
        // A null, empty or missing path gives an empty collection.
        if (string.IsNullOrEmpty(path) || !_fileSystem.Directory.Exists(path))
            return allAssemblies;

        try
        {
            // Without a filter, every .dll in all subdirectories is a candidate.
            var assemblyPaths = _fileSystem.Directory.GetFiles(path, fileFilter ?? "*.dll", SearchOption.AllDirectories);
            var runtimeAssemblies = _fileSystem.Directory.GetFiles(RuntimeEnvironment.GetRuntimeDirectory(), "*.dll");
            // Runtime DLLs let the resolver find core library types. Union drops paths that appear
            // in both lists.
            var resolver = new PathAssemblyResolver(assemblyPaths.Union(runtimeAssemblies));
            using var mlc = new MetadataLoadContext(resolver);

            foreach (var name in assemblyPaths)
            {
                try
                {
                    // Only direct references are checked, and only by name, so any version
                    // matches.
                    if (!mlc.LoadFromAssemblyPath(name).GetReferencedAssemblies().Any(asm => asm.Name == ApiAssemblyName))
                        continue;
                    allAssemblies.Add(LoadAssembly(name));
                }
                catch (Exception e)
                {
                    // A file that fails is logged and skipped, and the remaining files are still
                    // checked.
                    Trace.TraceError(e.ToString());
                }
            }
        }
        catch (Exception e)
        {
            // An outer failure still returns the assemblies collected so far.
            Trace.TraceError(e.ToString());
        }

        return allAssemblies;
    }

    protected abstract Assembly LoadAssembly(string assemblyPath);
}

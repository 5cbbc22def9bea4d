/*
 * Resolves assembly requests the app domain cannot satisfy on its own. It looks first among
 * assemblies already loaded, then at paths from a referenced-assemblies provider. Those paths are
 * loaded into a load context named LocalAnalyzerSession when one exists, and into the default
 * context otherwise. The constructor hooks the AssemblyResolve event and Dispose unhooks it, so an
 * instance keeps resolving until it is disposed.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using System.Reflection;
using System.Runtime.Loader;

using UiPath.Shared;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.JitAssemblyCompiler.Interfaces;
using UiPath.Studio.Workflow.Shared.AssemblyHandling;

using ResolveEventArgs = System.ResolveEventArgs;
using ResolveEventHandler = System.ResolveEventHandler;

namespace UiPath.Studio.DataBaseServer.Services
{
    public class LocalAssembliesResolver : ILocalAssembliesResolver, IDisposable
    {
        private readonly IReferencedAssembliesProvider _assembliesProvider;
        private readonly IJitAssemblyRegistry _jitAssemblyRegistry;
        private readonly IAppDomain _appDomain;
        private readonly IFileSystem _fileSystem;

        static LocalAssembliesResolver()
        {
            // Reading CoreActivitiesAssemblies once, before any instance exists, forces its
            // initialization; the value itself is discarded.
            LoadPredefinedAssemblies();
        }

        public LocalAssembliesResolver(
            IReferencedAssembliesProvider assembliesProvider,
            IAppDomain appDomain,
            IFileSystem fileSystem,
            IJitAssemblyRegistry jitAssemblyRegistry = null)
        {
            _assembliesProvider = assembliesProvider;
            _appDomain = appDomain;
            _fileSystem = fileSystem;
            _jitAssemblyRegistry = jitAssemblyRegistry;
            // Removing before adding keeps this instance's handler attached at most once.
            _appDomain.AssemblyResolve -= AppDomain_AssemblyResolve;
            _appDomain.AssemblyResolve += AppDomain_AssemblyResolve;
        }

        static void LoadPredefinedAssemblies()
        {
            _ = ActivityAssemblyUtils.CoreActivitiesAssemblies;
        }

        internal Assembly AppDomain_AssemblyResolve(
            object sender,
            ResolveEventArgs args)
        {
            return LoadFromReferencedAssemblies(new AssemblyName(args.Name));
        }

        internal Assembly LoadFromReferencedAssemblies(AssemblyName assemblyName)
        {
            if (assemblyName.IsLocalizationAssembly())
            {
                // Satellite resource assemblies, whose names end in .resources, are never resolved
                // here; null reports the request as unresolved by this handler.
                return null;
            }

            // An already loaded assembly with the same short name wins, whatever its version.
            // Assemblies the JIT registry marks as discarded are skipped; with no registry nothing
            // is skipped, because the null-conditional result is then null, not true.
            var assembly = _appDomain.GetAssemblies()
                .Where(asm => _jitAssemblyRegistry?.IsDiscardedJitAssembly(asm) != true)
                .FirstOrDefault(asm => asm.GetCachedShortName() == assemblyName.Name);
            if (assembly != null)
            {
                return assembly;
            }

            // Otherwise the provider's path is loaded; a null, empty or missing path yields null.
            var path = _assembliesProvider.GetAssembly(assemblyName);
            return SafeLoadInALC(path);
        }

        public Assembly Load(string assemblyPath)
        {
            return SafeLoadInALC(assemblyPath);
        }

        private Assembly SafeLoadInALC(string assemblyPath)
        {
            try
            {
                // The named context is looked up again on every load.
                var alc = AssemblyLoadContext.All.FirstOrDefault(alc => alc.Name == "LocalAnalyzerSession")
                    ?? AssemblyLoadContext.Default;

                if (!assemblyPath.IsNullOrEmpty() && _fileSystem.File.Exists(assemblyPath))
                {
                    return alc.LoadFromAssemblyPath(assemblyPath);
                }
            }
            catch (Exception ex)
            {
                // Load failures are logged as warnings and reported as null.
                Trace.TraceWarning(ex.ToString());
            }

            return null;
        }

        public void Dispose()
        {
            _appDomain.AssemblyResolve -= AppDomain_AssemblyResolve;
        }
    }

    internal static class Extensions
    {
        internal static bool IsLocalizationAssembly(this AssemblyName name)
        {
            // Uses a culture-sensitive, case-sensitive comparison, so a name ending in .Resources
            // does not match.
            return name.Name.EndsWith(".resources");
        }
    }
}

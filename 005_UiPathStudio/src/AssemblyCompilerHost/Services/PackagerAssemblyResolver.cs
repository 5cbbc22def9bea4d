/*
 * Handles assemblies the runtime fails to find. It first matches the requested simple name against
 * the file names of the project's referenced assembly paths, then falls back to assemblies already
 * loaded. Until Initialize runs, the path list is empty, so only the fallback applies.
 */
using UiPath.Studio.Contracts.Wrappers;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Runtime.Loader;
using System.Diagnostics;
using UiPath.Shared;

namespace UiPath.Studio.AssemblyCompilerHost.Services
{
    internal sealed class PackagerAssemblyResolver : IPackagerAssemblyResolver
    {
        private IEnumerable<string> _projectReferencedAssemblies = [];
        private readonly IAppDomain _appDomain;
        public PackagerAssemblyResolver(IAppDomain appDomain)
        {
            _appDomain = appDomain;
            // The handler is subscribed in the constructor, and nothing here unsubscribes it.
            appDomain.AssemblyResolve += AppDomain_AssemblyResolve;
        }

        internal Assembly AppDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var assemblyName = new AssemblyName(args.Name).Name;
            var assemblyPath = _projectReferencedAssemblies.FirstOrDefault(asmPath => Path.GetFileName(asmPath).Equals($"{assemblyName}.dll"));
            if (assemblyPath != null)
            {
                try
                {
                    return AssemblyLoadContext.Default.LoadFromAssemblyPath(assemblyPath);
                }
                catch (Exception ex)
                {
                    // A load failure is only traced; resolution then continues with the
                    // loaded-assembly fallback.
                    Trace.TraceWarning(ex.ToString());
                }
            }
            return _appDomain.GetAssemblies().FirstOrDefault(assembly => assembly.GetCachedShortName().Equals(assemblyName));
        }
        public void Initialize(IEnumerable<string> referencedAssemblies)
        {
            _projectReferencedAssemblies = referencedAssemblies;
        }
    }
}

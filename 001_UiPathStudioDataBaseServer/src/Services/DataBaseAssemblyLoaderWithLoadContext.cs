/*
 * Finds an assembly file's match among the assemblies already loaded in a load context that a
 * factory supplies, and never loads anything itself; the context is fetched again on every call.
 */
using System.Reflection;
using System.Runtime.Loader;

using UiPath.Shared;
using UiPath.Studio.DataBaseServer.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Services
{
    public class DataBaseAssemblyLoaderWithLoadContext : IAssemblyLoader
    {
        private readonly Func<AssemblyLoadContext> _ctx;

        public DataBaseAssemblyLoaderWithLoadContext(Func<AssemblyLoadContext> ctx)
        {
            _ctx = ctx;
        }

        public Assembly Load(string assemblyPath)
        {
            var assemblyName = AssemblyName.GetAssemblyName(assemblyPath);
            if (assemblyName == null)
            {
                return null;
            }

            var alc = _ctx();
            if (alc == null)
            {
                return null;
            }

            // Only the short name is compared, so a loaded copy of any version matches, and the
            // first one enumerated wins.
            return alc.Assemblies.FirstOrDefault(asm => asm.GetCachedShortName() == assemblyName.Name);
        }
    }
}

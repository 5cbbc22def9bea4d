using System.Reflection;
using System.Runtime.Loader;
using UiPath.Studio.DataBaseServer.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Services
{
    // Loads assemblies into the current contextual reflection context when one is active
    internal class ContextualReflectionAwareAssemblyLoader : IAssemblyLoader
    {
        public Assembly Load(string assemblyPath)
        {
            var context = AssemblyLoadContext.CurrentContextualReflectionContext;
            return context == null ? Assembly.LoadFrom(assemblyPath) : context.LoadFromAssemblyPath(assemblyPath);
        }
    }
}

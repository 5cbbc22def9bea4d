/*
 * Runs factory delegates under a temporary AssemblyResolve handler that answers missing assemblies
 * from those loaded before the call, and caches the platform wrapper built this way. The handler
 * is added just before the factory runs and removed in a finally block, so it does not outlive the
 * call, even when the factory throws.
 */
using System.Reflection;

using UiPath.Shared;
using UiPath.Studio.Platform.Contracts;
using UiPath.Studio.DataBaseServer.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Services
{
    public sealed class PlatformDependentServicesFactory : IPlatformDependentServicesFactory
    {
        private readonly Func<IPlatformWrapper> _platformWrapperFactory;
        private IPlatformWrapper _cachedPlatformWrapperInstance;

        public PlatformDependentServicesFactory(Func<IPlatformWrapper> platformWrapperFactory)
        {
            _platformWrapperFactory = platformWrapperFactory;
        }

        public IPlatformWrapper CreatePlatformWrapper()
        {
            // Built once and reused afterwards; a null result from the factory is not cached, so
            // the next call builds again.
            return _cachedPlatformWrapperInstance
                   ?? (_cachedPlatformWrapperInstance = CreateService(_platformWrapperFactory));
        }

        public T CreateService<T>(Func<T> factory)
        {
            // The snapshot is taken before subscribing, so assemblies loaded while the factory
            // runs are not candidates.
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            try
            {
                // Subscribe for AssemblyResolve attached after (browser) analyzer engine initializes.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                return factory();
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            }

            Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
            {
                try
                {
                    // Matches the requested short name against that snapshot only.
                    return AssemblyUtils.LatestOrDefault(new AssemblyName(args.Name).Name, loadedAssemblies);
                }
                catch (Exception ex)
                {
                    // Lookup errors are traced and reported as null.
                    ex.Trace(nameof(CurrentDomain_AssemblyResolve));
                }

                return null;
            }
        }
    }
}

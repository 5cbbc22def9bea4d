/*
 * Creates the object browser workflow service and the platform wrapper through injected delegates
 * while a temporary AssemblyResolve handler is attached. Each method snapshots the loaded
 * assemblies, matches failed load requests against that snapshot, calls its delegate, then
 * detaches the handler.
 */
using System;
using System.Reflection;
using UiPath.Shared;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Platform.Contracts;

namespace UiPath.Studio.DataBaseServer.Services
{
    public sealed class ObjectBrowserWorkflowServiceFactory : IObjectBrowserWorkflowServiceFactory
    {
        private readonly Func<IObjectBrowserWorkflowService> _objectBrowserWorkflowServiceFactory;

        private readonly Func<IPlatformWrapper> _platformWrapperFactory;

        public ObjectBrowserWorkflowServiceFactory(Func<IObjectBrowserWorkflowService> objectBrowserWorkflowServiceFactory, Func<IPlatformWrapper> platformWrapperFactory)
        {
            _objectBrowserWorkflowServiceFactory = objectBrowserWorkflowServiceFactory;
            _platformWrapperFactory = platformWrapperFactory;
        }

        public IObjectBrowserWorkflowService CreateObjectBrowserWorkflowService()
        {
            // The snapshot is taken before the handler is attached, so assemblies loaded during
            // the delegate call are not candidates.
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            ResolveEventHandler resolveHandler = (sender, args) =>
            {
                try
                {
                    return AssemblyUtils.LatestOrDefault(new AssemblyName(args.Name).Name, loadedAssemblies);
                }
                catch (Exception ex)
                {
                    ex.Trace("CurrentDomain_AssemblyResolve");
                }

                // Returning null tells the runtime that this handler found no match.
                return null;
            };
            try
            {
                // The handler is attached only for the delegate call, so loads triggered during
                // construction reach it.
                AppDomain.CurrentDomain.AssemblyResolve += resolveHandler;
                
                return _objectBrowserWorkflowServiceFactory();
            }
            finally
            {
                // Removing the handler in finally keeps it from outliving the call, even when the
                // delegate throws.
                AppDomain.CurrentDomain.AssemblyResolve -= resolveHandler;
            }

        }
        
        public IPlatformWrapper CreatePlatformWrapper()
        {
            // This uses the same snapshot and handler as the service method, here around the
            // platform wrapper delegate.
            var loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            ResolveEventHandler resolveHandler = (sender, args) =>
            {
                try
                {
                    return AssemblyUtils.LatestOrDefault(new AssemblyName(args.Name).Name, loadedAssemblies);
                }
                catch (Exception ex)
                {
                    ex.Trace("CurrentDomain_AssemblyResolve");
                }

                return null;
            };
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += resolveHandler;
                
                return _platformWrapperFactory();
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= resolveHandler;
            }
        }
    }
}

/*
 * Registers the command-line services, then delegates to the shared activity compiler registry,
 * and last registers CommandLineCompiler itself.
 */
using System;
using System.IO.Abstractions;
using UiPath.Studio.CodedWorkflow.Shared.Interfaces;
using UiPath.Studio.Contracts;

namespace UiPath.ActivityCompiler.CommandLine.Configuration
{
    internal static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            // The registered factory returns null, so resolving this Func yields no semantic type
            // provider.
            serviceLocator.RegisterInstance<Func<ISemanticTypeProvider>>(() => null);
            serviceLocator.RegisterType<IFileSystem, FileSystem>();
            ActivityCompiler.Configuration.ServiceRegistry.Register(serviceLocator);
            serviceLocator.RegisterType<CommandLineCompiler>();
        }   
    }
}

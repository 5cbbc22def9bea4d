/*
 * Registers the standalone command-line services on a locator. It adds the real file system and
 * the ActivityPreprocessor implementation, then the shared coded-workflow and common preprocessor
 * registrations, and finally the design-time build generator.
 */
using System.IO.Abstractions;
using UiPath.ActivityPreprocessor.CommandLine.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.JitAssemblyCompiler.CodedWorkflow;

namespace UiPath.ActivityPreprocessor.CommandLine;

public static class ServiceRegistry
{
    public static void RegisterStandalone(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<IFileSystem, System.IO.Abstractions.FileSystem>();
        serviceLocator.RegisterType<IActivityPreprocessor, ActivityPreprocessor>();
        UiPath.Studio.CodedWorkflow.Shared.ServiceRegistry.Register(serviceLocator, true);
        UiPath.ActivityPreprocessor.ServiceRegistry.RegisterCommon(serviceLocator);
        serviceLocator.RegisterType<IDesignTimeBuildGenerator, Studio.CodedWorkflow.Shared.Services.Jit.DesignTimeBuildGenerator>();
    }
}

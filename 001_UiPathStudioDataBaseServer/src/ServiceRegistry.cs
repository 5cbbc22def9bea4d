/*
 * Maps the interfaces used by the database server to their implementations in the given service
 * locator, naming a lifetime where one matters and handing the job, IPC and parser registrations
 * to their own registries. Program calls it once, before it resolves IIpcServer, so these mappings
 * are in place before any server starts.
 */
using System;
using System.Runtime.InteropServices;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Configuration;
using UiPath.Studio.Ipc.Shared.Wrappers;
using UiPath.Studio.ObjectBrowser.Core.Services;
using UiPath.Studio.Platform.Contracts;
using UiPath.Studio.Activities.Api.Expressions;
using UiPath.Studio.App;
using UiPath.Studio.App.Processes;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.App.Wrappers;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Services;
using UiPath.Studio.DataBaseServer.Models.Jobs;
using UiPath.Studio.DataBaseServer.Services;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.DataBaseServer.Shared.Services.Interfaces;
using UiPath.Studio.JitAssemblyCompiler.GlobalVariables;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shared.Services;
using UiPath.Studio.Shared.Services.Interfaces;
using UiPath.Studio.Workflow.CodeAnalysis.Expressions;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Studio.Workflow.Shared.PackageBindings;
using JobRunner = UiPath.Studio.DataBaseServer.Services.JobRunner;
using UiPath.Studio.Platform.Wrapper.ResourceHandling;
using UiPath.Studio.DataBaseServer.Parser;

namespace UiPath.Studio.DataBaseServer
{
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            // The IPC service and server are single instances, so all endpoints started by Program
            // share one server object and the service it receives.
            serviceLocator.RegisterType<IDataBaseIpcService, DataBaseIpcService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IIpcServer, DataBaseIpcServer>(RegistrationType.Singleton);
            // A new response service is built on each resolve; each one owns its own result
            // buffer, starts its own 50 ms flush timer and caches the serialization mode of the
            // callback it was built with.
            serviceLocator.RegisterType<IDataBaseIpcResponseService, DataBaseIpcResponseService>(RegistrationType.AlwaysNewInstance);
            // Registrations without a lifetime argument use the locator's default lifetime.
            serviceLocator.RegisterType<IDbService, DbService>();
            serviceLocator.RegisterType<IDbServiceContext, DbServiceContext>(RegistrationType.AlwaysNewInstance);
            serviceLocator.RegisterType<IJobRunner, JobRunner>();
            serviceLocator.RegisterType<System.IO.Abstractions.IFileSystem, System.IO.Abstractions.FileSystem>();
            serviceLocator.RegisterType<IFileService, FileService>();
            serviceLocator.RegisterType<IFileSystemService, FileSystemService>();

            serviceLocator.RegisterType<IProjectPathsService, ProjectPathsService>();
            serviceLocator.RegisterType<ITimer, TimerWrapper>();
            serviceLocator.RegisterType<IProcessService, ProcessService>();
            // One process wrapper is shared by all consumers.
            serviceLocator.RegisterType<IProcess, ProcessWrapper>(RegistrationType.Singleton);
            // Handshake messages are created anew on every resolve.
            serviceLocator.RegisterType<ICoreIpcMessage<HandshakeArgs>, CoreIpcMessageWrapper<HandshakeArgs>>(RegistrationType.AlwaysNewInstance);

            serviceLocator.RegisterType<IDbWorkflowService, LiteDbWorkflowService>();
            serviceLocator.RegisterType<IFileLoader, FileLoader>();
            serviceLocator.RegisterType<IDbParser, DbWorkflowParser>();
            serviceLocator.RegisterType<UiPath.Studio.ObjectBrowser.Core.Interfaces.IActivityObjectInspector, ActivityObjectInspector>();
            serviceLocator.RegisterType<IDbRecordFactory, DataBaseRecordFactory>();
            // A single LiteDbPathService registration serves both the editable and the read-only
            // path interfaces.
            serviceLocator.RegisterType<IEditDbPathService, IDbPathService, LiteDbPathService>();
            // The model walker is one shared instance, so any state it keeps is seen by every
            // consumer.
            serviceLocator.RegisterType<IWorkflowModelWalker, WorkflowModelWalker>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IDbAccessLockService, DbAccessLockService>();
            serviceLocator.RegisterType<IExclusiveDatabaseAccessService, ExclusiveDatabaseAccessService>();
            // Windows gets the mutex-based factory and other platforms get the lock-file based
            // one, so the locking behavior differs by OS while the interface stays the same.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                serviceLocator.RegisterType<IMutexFactory, MutexWrapperFactory>();
            else
                serviceLocator.RegisterType<IMutexFactory, LockFileMutexFactory>();
            serviceLocator.RegisterType<UiPath.Studio.Contracts.IEnvironment, EnvironmentWrapper>();
            serviceLocator.RegisterType<IDbVersionService, DbVersionService>();
            serviceLocator.RegisterType<IBinAssemblyResolver, BinAssemblyResolver>();
            serviceLocator.RegisterType<IAppDomain, AppDomainWrapper>();
            serviceLocator.RegisterType<IAssemblyMethods, AssemblyMethods>();
            serviceLocator.RegisterType<IPackageBindingsMetadataRepository, PackageBindingsMetadataRepository>();
            serviceLocator.RegisterType<IGlobalVariablesSerializer, GlobalVariablesSerializer>();
            serviceLocator.RegisterType<IActivitiesMetadataReader, ActivitiesMetadataReader>();
            serviceLocator.RegisterType<IActivityMetadataRepository, ActivityMetadataRepository>();
            serviceLocator.RegisterType<IAssemblyLoader, ContextualReflectionAwareAssemblyLoader>();
            // These three calls add the job, server-side IPC configuration and parser
            // registrations to the same locator.
            Models.Jobs.ServiceRegistry.Register(serviceLocator);
            UiPath.Studio.Ipc.Shared.Configuration.ServiceRegistry.RegisterServerServices(serviceLocator);
            Parser.ServiceRegistry.Register(serviceLocator);
            serviceLocator.RegisterType<IExpressionService, AnalyzerExpressionService>();
            serviceLocator.RegisterType<IPlatformDependentServicesFactory, PlatformDependentServicesFactory>();
            // A factory delegate builds the platform wrapper by reflection on each resolve;
            // Activator.CreateInstance(Type) needs a public parameterless constructor and throws
            // at resolve time otherwise.
            serviceLocator.RegisterType<IPlatformWrapper>((sr) => (IPlatformWrapper)Activator.CreateInstance(typeof(PlatformWrapper)), RegistrationType.Transient);
            serviceLocator.RegisterType<IPackageBindingsMetadataService, PackageBindingsMetadataService>();
        }
    }
}

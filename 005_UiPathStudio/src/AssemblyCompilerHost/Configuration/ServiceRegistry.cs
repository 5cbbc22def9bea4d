/*
 * Fills a service locator with every binding the compiler host process needs. It calls the
 * registries of several libraries (web service assembly generation, the IPC server side, entities,
 * coded workflow, the JIT compiler, the portable file system) and adds direct bindings between
 * those calls. Lifetimes differ per binding: transient, singleton, or the locator's default when
 * no RegistrationType is passed. Services can only be resolved from the locator after this call
 * has run.
 */
using System.IO.Abstractions;
using System.Diagnostics.CodeAnalysis;
using UiPath.Project;
using UiPath.Studio.AssemblyCompiler.Services;
using UiPath.Studio.AssemblyCompilerHost.Services;
using UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Utilities;
using UiPath.Studio.App;
using UiPath.Studio.App.Processes;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.App.Wrappers;
using UiPath.Studio.CodedWorkflow.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.ActivitiesGenerator;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Contracts.Project;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.Entities.Services;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Configuration;
using UiPath.WebService.AssemblyGeneration.Web.ActivitiesGenerator;
using UiPath.Studio.Ipc.Shared.Wrappers;
using UiPath.Studio.JitAssemblyCompiler;
using UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces;
using UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces;
using UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Services;
using UiPath.Studio.JitAssemblyCompiler.CodedWorkflow;
using UiPath.Studio.JitAssemblyCompiler.GlobalVariables;
using UiPath.Studio.JitAssemblyCompiler.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.ActivitiesGenerator;
using UiPath.Studio.WebServiceRepair.Services;
using UiPath.Studio.JitAssemblyCompiler.Interfaces;
using UiPath.Studio.ProjectPackager.Packager.Services;
using UiPath.Studio.Entities;
using UiPath.Studio.Workflow.Shared;
using UiPath.Studio.Workflow.Shared.GeneratedAssemblies;
using UiPath.Studio.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Workflow.Shared.FileSystem;
using UiPath.WebService.AssemblyGeneration;
using UiPath.WebService.AssemblyGeneration.ActivitiesGenerator.Service;
using UiPath.Studio.AssemblyCompilerHost.Interfaces;
using UiPath.Studio.AssemblyCompiler.Host.Services;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.AssemblyCompilerHost.Configuration
{
    public static class ServiceRegistry
    {
        public static void Register(IServiceLocator serviceLocator)
        {
            // The web service assembly generation registrations run first, before any of the
            // host's own bindings.
            UiPath.WebService.AssemblyGeneration.ServiceRegistry.Register(serviceLocator);
            
            // Transient binding. Each resolver that gets created adds its own handler to the app
            // domain's AssemblyResolve event in its constructor.
            serviceLocator.RegisterType<IPackagerAssemblyResolver, PackagerAssemblyResolver>(RegistrationType.Transient);
            // A single implementation type is bound to both the host IPC service and the project
            // repair service interfaces, with singleton lifetime.
            serviceLocator.RegisterType<IAssemblyCompilerHostIpcService, IProjectAssemblyRepairService, AssemblyCompilerHostIpcService>(RegistrationType.Singleton);
            // The IPC server is a singleton, so every resolution from this locator gets one server
            // registration.
            serviceLocator.RegisterType<IIpcServer, AssemblyCompilerHostIpcServer>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IAssemblyCompilerHostIpcResponseService, AssemblyCompilerHostIpcResponseService>(RegistrationType.Transient);
            
            serviceLocator.RegisterType<IFileSystem, FileSystem>(RegistrationType.Transient);
            
            // These bindings pass no RegistrationType, so they use the locator's default lifetime.
            serviceLocator.RegisterType<ITimer, TimerWrapper>();
            serviceLocator.RegisterType<IProcessService, ProcessService>();
            serviceLocator.RegisterType<IProcess, ProcessWrapper>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ICoreIpcMessage<HandshakeArgs>, CoreIpcMessageWrapper<HandshakeArgs>>(RegistrationType.Transient);
            serviceLocator.RegisterType<IWorkflowProjectRepository, WorkflowProjectRepository>();
            
            serviceLocator.RegisterType<IOutputLoggerService, UiPath.Studio.Workflow.Shared.Logging.RedirectingOutputLoggerService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IWebServiceRepairService, UiPath.Studio.AssemblyCompilerHost.Services.WebServiceRepairService>();
            // This binding, and the later ones for the collectible assembly repository, project
            // reloader, extended file system wrapper and profile, map to NoOp-named types.
            serviceLocator.RegisterType<IWebServiceFileSystem, NoOpWebServiceFileSystem>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IWebServiceFileManager, WebServiceFileManager>(RegistrationType.Transient);
            
            serviceLocator.RegisterType<IAppDomain, AppDomainWrapper>(RegistrationType.Transient);
            serviceLocator.RegisterType<IAssemblyMethods, AssemblyMethods>(RegistrationType.Transient);
            serviceLocator.RegisterDetachedProjectModel();
            serviceLocator.RegisterType<ICollectibleAssemblyRepository, NoOpCollectibleAssemblyRepository>(RegistrationType.Transient);
            
            // The server-side IPC services come from the shared IPC library's registry.
            UiPath.Studio.Ipc.Shared.Configuration.ServiceRegistry.RegisterServerServices(serviceLocator);
            
            // Entity services and entity project services are registered in two separate calls.
            UiPath.Studio.Entities.ServiceRegistry.Register(serviceLocator);
            UiPath.Studio.Entities.ServiceRegistry.RegisterProjectServices(serviceLocator);
            
            UiPath.Studio.CodedWorkflow.Shared.ServiceRegistry.Register(serviceLocator, false);
            // The general JIT compiler services are registered here. The non-collectible
            // generators are added separately, after the shell service bindings below.
            UiPath.Studio.JitAssemblyCompiler.ServiceRegistry.Register(serviceLocator);
            
            serviceLocator.RegisterType<IProjectReloader, NoOpProjectReloader>();
            serviceLocator.RegisterType<IJitAssemblyShellService, JitAssemblyShellService>();
            serviceLocator.RegisterType<IGlobalVariablesShellService, GlobalVariablesShellService>();
            serviceLocator.RegisterType<IGeneratedAssembliesShellService, GeneratedAssembliesShellService>();
            serviceLocator.RegisterType<IWebAppAssembliesResolver, WebAppAssembliesResolver>();
            // Design-time builds are bound to the standalone shell service implementation.
            serviceLocator.RegisterType<IDesignTimeBuildShellService, StandaloneDesignTimeBuildShellService>();
            serviceLocator.RegisterType<IGeneratedAssembliesRepairService, GeneratedAssembliesRepairService>();
            
            UiPath.Studio.JitAssemblyCompiler.ServiceRegistry.RegisterNonCollectibleGenerators(serviceLocator);
            
            serviceLocator.RegisterType<IEntitiesInstallerProjectService, EntitiesInstallerProjectService>();
            serviceLocator.RegisterType<IExtendedFileSystemWrapper, NoOpExtendedFileSystemWrapper>();
            serviceLocator.RegisterType<IProfile, NoOpProfileService>(RegistrationType.Singleton);
            
            // The locator registers itself as IServiceResolver. Services that take a resolver
            // therefore receive this same locator and can resolve further types from it.
            serviceLocator.RegisterInstance<IServiceResolver>(serviceLocator);
            serviceLocator.RegisterType<IAssemblyProviderCollection, AssemblyProviderCollection>();
            
            // The portable file system registration is the final step.
            UiPath.Studio.AssemblyCompilerHost.Utilities.ServiceRegistry.RegisterPortableFileSystem(serviceLocator);
        }
    }
}

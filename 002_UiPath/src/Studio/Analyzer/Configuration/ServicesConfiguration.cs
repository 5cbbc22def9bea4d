/*
 * Builds the analyzer process's service graph. A static locator is created once, when the class is
 * first used. Register fills that locator, or one a caller passes in, with mappings for file
 * access, assembly loading and scanning, rules, jobs, settings, expressions, the database server
 * and IPC. Shared services such as the job runner, rule loader and assembly loader are singletons,
 * while jobs, tickets and design APIs are transient so each resolution gets its own instance.
 * Calls without a RegistrationType use the locator's default lifetime.
 */
using System.IO.Abstractions;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Governance.Services;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Expressions;
using UiPath.Studio.Activities.Api.ObjectLibrary;
using UiPath.Studio.Activities.Api.Settings;
using UiPath.Studio.Analyzer.Api;
using UiPath.Studio.Analyzer.AssemblyLoading;
using UiPath.Studio.Analyzer.Execution;
using UiPath.Studio.Analyzer.Execution.Jobs;
using UiPath.Studio.Analyzer.LightValidation;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.Analyzer.Rules.Configuration;
using UiPath.Studio.Analyzer.Service;
using UiPath.Studio.Analyzer.Wrappers;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.DataBaseServer.Shared.Services.Interfaces;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Workflow.CodeAnalysis.Expressions;
using UiPath.Studio.Workflow.Shared.Interfaces;
using UiPath.Workflow.Analyzer.Execution.Interfaces;
using UiPath.Workflow.Analyzer.ModelImpl;
using UiPath.Workflow.Analyzer.ObjectBrowser;
using UiPath.Workflow.Analyzer.ObjectBrowser.Services;
using UiPath.Workflow.Analyzer.Service;
using WorkflowDesignApiFactory = UiPath.Studio.Analyzer.Api.WorkflowDesignApi.Factory;
using UiPath.Studio.Workflow.Shared.Validation;
using UiPath.Project;
using UiPath.Project.Interfaces;
using UiPath.Project.ProjectSettings;
using UiPath.Studio.Workflow.Shared;
using UiPath.Studio.App.ServiceLocator;

namespace UiPath.Studio.Analyzer.Configuration
{
    public static class ServicesConfiguration
    {
        #region Properties

        /// <summary>
        /// Set only by the static constructor, so every call to the parameterless Register fills
        /// the same locator.
        /// </summary>
        internal static IServiceLocator ServiceLocator { get; }

        #endregion


        #region Constructors

        static ServicesConfiguration()
        {
            ServiceLocator = Studio.App.ServiceLocator.ServiceLocator.New();
        }

        #endregion

        internal static void Register()
        {
            Register(ServiceLocator);
        }

        /// <summary>
        /// Taking the locator as a parameter lets the same registrations be applied to a locator
        /// other than the static one.
        /// </summary>
        public static void Register(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IAnalyzerGovernanceFilterService, AnalyzerGovernanceFilterService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IFileSystem, FileSystem>();
            serviceLocator.RegisterType<IFileSystemService, Studio.Shared.Services.FileSystemService>();
            serviceLocator.RegisterType<IWorkflowAnalyzer, WorkflowAnalyzerService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IIpcServer, AnalyzerServiceFactory>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IRuleConfigurationService, RuleConfigurationService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IRuleLoader, RuleLoader>(RegistrationType.Singleton);
            // JobRunner is a singleton and Ticket is transient; Ticket's constructor takes the
            // runner, so each ticket built here links its cancellation to the one shared runner
            // token.
            serviceLocator.RegisterType<IJobRunner, JobRunner>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IJobStarter, JobStarter>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ITicket, Ticket>(RegistrationType.Transient);
            serviceLocator.RegisterType<IFileSystem, FileSystem>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IProcessService, Studio.App.Processes.ProcessService>();
            serviceLocator.RegisterType<Contracts.IProcess, Studio.App.Processes.ProcessWrapper>(RegistrationType.Transient);
            serviceLocator.RegisterType<Contracts.Wrappers.IAppDomain, App.Wrappers.AppDomainWrapper>();
            serviceLocator.RegisterType<Contracts.Wrappers.IAssemblyMethods, App.Wrappers.AssemblyMethods>();
            serviceLocator.RegisterType<IExecutionResultsCache, ExecutionResultsCache>();
            serviceLocator.RegisterType<IMetadataCache, MetadataCache>();
            serviceLocator.RegisterType<IAnalyzerExecutionManager, AnalyzerExecutionManager>();
            serviceLocator.RegisterType<IConfigurationFileLoader, ConfigurationFileLoader>();
            serviceLocator.RegisterType<GovernanceRulesConfigPrinter>();
            // A single CallbackSink registration serves both ICallbackSink and
            // IWorkflowAnalyzerCallback with singleton lifetime.
            serviceLocator.RegisterType<CallbackSink>(RegistrationType.Singleton, typeof(Service.ICallbackSink), typeof(IWorkflowAnalyzerCallback));
            serviceLocator.RegisterType<IApplicationInfoService, ApplicationInfoService>();
            serviceLocator.RegisterType<Studio.Shared.Interfaces.IAppLauncherService, UiPath.Studio.App.Processes.AppLauncherService>();
            serviceLocator.RegisterType<IUrlService, UiPath.Studio.App.URL.DevelopmentUrlService>();
            // Singleton so every consumer shares the name-keyed assembly cache inside
            // AssemblyLoader; its IBinAssemblyResolver dependency is also registered as a
            // singleton further down.
            serviceLocator.RegisterType<IAssemblyLoader, AssemblyLoader>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IDirectoryAssemblyLoader, DirectoryAssemblyLoader>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ICodedWorkflowsAnalyzerParser, CodedWorkflowsAnalyzerParser>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IAnalyzerAssemblyScanner, AnalyzerAssemblyScanner>(RegistrationType.Singleton);
            // Jobs are transient because each one carries its run's inputs in settable properties
            // such as FileName, Rule or Metadata and InspectionObject, and a shared instance would
            // let runs overwrite each other's inputs.
            serviceLocator.RegisterType<AnalyzeWorkflowJob>(RegistrationType.Transient);
            serviceLocator.RegisterType<AnalyzeCachedWorkflowJob>(RegistrationType.Transient);
            serviceLocator.RegisterType<LightValidationJob>(RegistrationType.Transient);
            // Generic jobs are registered as closed types, one per inspection object type: RuleJob
            // for five types, CounterJob for two and MetadataJob only for IProjectModel.
            serviceLocator.RegisterType<RuleJob<IWorkflowModel>>(RegistrationType.Transient);
            serviceLocator.RegisterType<RuleJob<IActivityModel>>(RegistrationType.Transient);
            serviceLocator.RegisterType<RuleJob<IVariableContainer>>(RegistrationType.Transient);
            serviceLocator.RegisterType<CounterJob<IWorkflowModel>>(RegistrationType.Transient);
            serviceLocator.RegisterType<CounterJob<IActivityModel>>(RegistrationType.Transient);
            serviceLocator.RegisterType<RuleJob<IProjectModel>>(RegistrationType.Transient);
            serviceLocator.RegisterType<RuleJob<IProjectSummary>>(RegistrationType.Transient);
            serviceLocator.RegisterType<MetadataJob<IProjectModel>>(RegistrationType.Transient);
            serviceLocator.RegisterType<AnalyzeProjectJob>(RegistrationType.Transient);
            serviceLocator.RegisterType<AnalyzeProjectDefinitionJob>(RegistrationType.Transient);
            serviceLocator.RegisterType<IProjectModelMapper, ProjectModelMapper>();
            serviceLocator.RegisterType<ITextExpressionClassMethods, TextExpressionWrapper>();
            // Transient, so each resolution yields a fresh design API object.
            serviceLocator.RegisterType<IWorkflowDesignApi, Api.WorkflowDesignApi>(RegistrationType.Transient);
            // ActivitiesSettingsService is registered once under both the activities API settings
            // interface and the analyzer-specific one, as a singleton.
            serviceLocator.RegisterType<Studio.Activities.Api.Settings.IActivitiesSettingsService, IAnalyzerActivitiesSettingsService, Api.ActivitiesSettingsService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ISettingsCache, SettingsCache>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ISettingsLoader, SettingsReader>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IExpressionService, AnalyzerExpressionService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ILibraryService, AnalyzerApiObjectBrowserService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IEstablishDataBaseConnectionService, EstablishDataBaseConnectionService>(RegistrationType.Singleton);
            // DataBaseServerAdapter likewise serves three database interfaces through a single
            // singleton registration.
            serviceLocator.RegisterType<IDataBaseAdapter, IDataBaseService, IDataBaseQueryService, DataBaseServerAdapter>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IParentProcessMonitor, ParentProcessMonitor>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IBinAssemblyResolver, BinAssemblyResolver>(RegistrationType.Singleton);
            // These two calls hand the same locator to shared registries, which add their own
            // services between the analyzer's registrations.
            ServiceRegistry.Register(serviceLocator);
            Ipc.Shared.Configuration.ServiceRegistry.RegisterServerServices(serviceLocator);
            serviceLocator.RegisterType<ILightValidationService, LightValidationService>();
            serviceLocator.RegisterType<ITextExpressionClassMethods, TextExpressionWrapper>();
            serviceLocator.RegisterType<IErrorSourceFactoryService, ErrorSourceFactoryService>();
            serviceLocator.RegisterType<IActivityLoader, ActivityLoader>();
            serviceLocator.RegisterType<ITemplateFileInfoToTemplateModelMapper, TemplateFileInfoToTemplateModelMapper>();
        }
    }
}

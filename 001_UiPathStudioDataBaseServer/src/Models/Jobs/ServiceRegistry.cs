/*
 * Wires the database server's jobs and their supporting services into a service locator through
 * one static Register call. Each job interface, each closed IDbQueryJob<T> for a query result
 * type, the job context and the hashing, file system, database setup and dispatcher services are
 * mapped to concrete classes. Twenty-two registrations use the Scoped lifetime, three use the
 * locator's default and one asks for a fresh instance per resolve. Register must run before
 * anything resolves these interfaces.
 */
using System.IO.Abstractions;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Utilities;
using UiPath.WorkflowProcessor.Common;
using UiPath.WorkflowProcessor.Common.Services;
using UiPath.WorkflowProcessor.Common.Services.Interfaces;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

internal static class ServiceRegistry
{
    public static void Register(IServiceLocator serviceLocator)
    {
        // Registered without a lifetime argument, so the locator's default lifetime applies,
        // unlike the scoped job types below.
        serviceLocator.RegisterType<IJobFactory, JobFactory>();
        serviceLocator.RegisterType<IInitJob, InitJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IParseJob, ParseJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDetectChangesJob, DetectChangesJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IFileHashJob, FileHashJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IWriteFileModelJob, WriteJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IWriteFileHashJob, HashWriteJob>(RegistrationType.Scoped);
        // Each query result type closes IDbQueryJob<T> to a separate interface, so resolving
        // IDbQueryJob<QueryFileHashResult>, for example, yields QueryFileHashJob. Adding a query
        // means adding a line here with its result type.
        serviceLocator.RegisterType<IDbQueryJob<DummyQueryResult>, DummyQueryJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QueryWorkflowModelResult>, QueryWorkflowModelJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QueryTriggerModelResult>, QueryTriggerModelJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QueryFileReferencesResult>, QueryFileReferencesJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QueryReferencedFilesResult>, QueryReferencedFilesJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QueryObjectReferencesResult>, QueryObjectReferencesJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QuerySyncObjectsResult>, QuerySyncObjectsJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QueryActivityReferencesResult>, QueryActivityReferencesJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QueryVariableReferencesResult>, QueryVariableReferencesJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QueryPackageBindingReferencesResult>, QueryPackageBindingReferencesJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QueryJsonRecordResult>, QueryJsonRecordJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<QueryFileHashResult>, QueryFileHashJob>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbQueryJob<SearchWorkflowContentResult>, SearchWorkflowContentJob>(RegistrationType.Scoped);
        // The job context is scoped, like the jobs, so resolutions within one scope receive the
        // same context instance.
        serviceLocator.RegisterType<IDisposableJobContext, JobContext>(RegistrationType.Scoped);
        serviceLocator.RegisterType<IDbSetupService, LiteDbSetupService>();
        // Maps the System.IO.Abstractions interface to its FileSystem class, which goes through to
        // the real disk.
        serviceLocator.RegisterType<IFileSystem, FileSystem>();
        serviceLocator.RegisterType<IXamlHashingService, XamlHasher>(RegistrationType.Scoped);
        serviceLocator.RegisterType<ISourceFileHashingService, SourceFileHasher>(RegistrationType.Scoped);
        // AlwaysNewInstance gives every resolve its own factory instead of sharing one per scope.
        serviceLocator.RegisterType<IDispatcherProxyFactory, DispatcherProxyFactory>(RegistrationType.AlwaysNewInstance);
    }
}

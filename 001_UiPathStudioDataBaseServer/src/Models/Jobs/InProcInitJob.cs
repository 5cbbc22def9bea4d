/*
 * Init job variant whose metadata step reads activity metadata from IActivitiesMetadataService and
 * adds every item to the repository, instead of loading assemblies from Args.Assemblies. The
 * inherited Execute still resets package bindings, sets up the database and loads WPF before
 * calling this override.
 */
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class InProcInitJob : InitJob
{
    private readonly IActivitiesMetadataService _activitiesMetadataService;
    public InProcInitJob(
        IDbSetupService dbSetupService, 
        IBinAssemblyResolver binAssemblyResolver,
        IDispatcherProxyFactory dispatcherFactory,
        IPackageBindingsMetadataRepository packageBindingsMetadataRepository,
        IActivitiesMetadataReader activitiesMetadataReader,
        IActivityMetadataRepository activityMetadataRepository,
        IJobContext context,
        IAssemblyLoader assemblyLoader,
        IActivitiesMetadataService activitiesMetadataService,
        DataBaseServerInitArgs args) : base(
        dbSetupService, binAssemblyResolver, dispatcherFactory, packageBindingsMetadataRepository, activitiesMetadataReader, activityMetadataRepository, context, assemblyLoader, args)
    {
        _activitiesMetadataService = activitiesMetadataService;
    }
    
    /// <summary>
    /// Unlike the base version, this ignores Args.RegisterMetadata, never checks the cancellation
    /// token and has no try/catch, so any exception here propagates out of Execute.
    /// </summary>
    protected override void RegisterMetadata(IJobExecuteArgs args)
    {
        var metadata = this._activitiesMetadataService.GetActivitiesMetadata();
        foreach (var item in metadata)
        {
            this._activityMetadataRepository.Add(item);
        }
    }
}

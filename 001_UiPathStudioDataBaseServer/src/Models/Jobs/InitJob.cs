/*
 * Prepares the database server. Execute resets the package bindings repository, runs database
 * setup with Args, forces WPF to load, then registers activity metadata. Registration loads each
 * assembly in Args.Assemblies and skips those that fail. It then either only parses their metadata
 * into the repository or, when Args.RegisterMetadata is set, first runs each assembly's
 * IRegisterMetadata types on a dispatcher. Per-assembly failures are traced without stopping the
 * others, and cancellation ends the whole step quietly.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using UiPath.Shared;
using UiPath.Studio.App.Dispose;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using UiPath.Activities.Contracts;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public class InitJob : JobBase, IInitJob
{
    public delegate IInitJob Factory(IJobContext context, DataBaseServerInitArgs args);

    private readonly IDbSetupService _dbSetupService;
    private readonly IBinAssemblyResolver _binAssemblyResolver;
    private readonly IDispatcherProxyFactory _dispatcherFactory;
    private readonly IPackageBindingsMetadataRepository _packageBindingsMetadataRepository;
    private readonly IActivitiesMetadataReader _activitiesMetadataReader;
    private readonly IAssemblyLoader _assemblyLoader;
    /// <summary>
    /// Protected so derived jobs can fill the repository their own way.
    /// </summary>
    protected readonly IActivityMetadataRepository _activityMetadataRepository;

    public InitJob(
        IDbSetupService dbSetupService,
        IBinAssemblyResolver binAssemblyResolver,
        IDispatcherProxyFactory dispatcherFactory,
        IPackageBindingsMetadataRepository packageBindingsMetadataRepository,
        IActivitiesMetadataReader activitiesMetadataReader,
        IActivityMetadataRepository activityMetadataRepository,
        IJobContext context,
        IAssemblyLoader assemblyLoader,
        DataBaseServerInitArgs args) : base(context)
    {
        this._dbSetupService = dbSetupService;
        this._binAssemblyResolver = binAssemblyResolver;
        this._dispatcherFactory = dispatcherFactory;
        this._packageBindingsMetadataRepository = packageBindingsMetadataRepository;
        this._activitiesMetadataReader = activitiesMetadataReader;
        this._activityMetadataRepository = activityMetadataRepository;
        this._assemblyLoader = assemblyLoader;
        this.Args = args;
    }

    public DataBaseServerInitArgs Args { get; }

    /// <summary>
    /// The bindings repository is emptied and the database set up before any metadata is added.
    /// </summary>
    public override void Execute(IJobExecuteArgs args)
    {
        this._packageBindingsMetadataRepository.Reset();
        this._dbSetupService.Setup(Args);
        LoadWpf();
        RegisterMetadata(args);
    }
    
    protected virtual void RegisterMetadata(IJobExecuteArgs args)
    {
        try
        {
            List<Assembly> loadedAssemblies = [];
            foreach (string assemblyFile in this.Args.Assemblies)
            {
                // A cancel during loading ends the step before any metadata is registered; the
                // catch below swallows the exception.
                args.CancellationToken.ThrowIfCancellationRequested();
                var loadedAssembly = TryLoadAssembly(assemblyFile);
                if (loadedAssembly != null)
                {
                    loadedAssemblies.Add(loadedAssembly);
                }
            }

            if (this.Args.RegisterMetadata)
            {
                InitWithRegisterMetadata(args, loadedAssemblies);
            }
            else
            {
                InitWithoutRegisterMetadata(loadedAssemblies);
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            ex.Trace("An error has occured while initializing the database server.");
        }
    }

    private void InitWithoutRegisterMetadata(List<Assembly> loadedAssemblies)
    {
        foreach (var assembly in loadedAssemblies)
        {
            try
            {
                ParseMetadataJson(assembly);
            }
            catch (Exception inner) when (!(inner is OperationCanceledException))
            {
                inner.Trace($"Failed to register metadata for assembly: {assembly.FullName}.");
            }
        }
    }

    private void InitWithRegisterMetadata(IJobExecuteArgs args, List<Assembly> loadedAssemblies)
    {
        IDispatcherProxy dispatcher = this._dispatcherFactory.Create();
        // The DisposableAction cleans up the dispatcher when this method returns, including on
        // exceptions.
        using var dispatcherCleanup = new DisposableAction(() => dispatcher.Cleanup());
        WorkflowDesignerContractRegistry.Register(new MockWorkflowDesignerContract());
        Type registerMetadataType = typeof(IRegisterMetadata);
        // Enabled before any assembly's types are touched in the loop below.
        this._binAssemblyResolver.Enable();
        foreach (Assembly assembly in loadedAssemblies)
        {
            // Registration and parsing for each assembly run through the dispatcher. Any exception
            // other than cancellation is traced per assembly inside the delegate.
            dispatcher.Invoke(() =>
            {
                try
                {
                    RegisterMetadata(args, registerMetadataType, assembly);
                    ParseMetadataJson(assembly);
                }
                catch (Exception inner) when (!(inner is OperationCanceledException))
                {
                    inner.Trace($"Failed to register metadata for assembly: {assembly.FullName}.");
                }
            });
        }
    }

    private void ParseMetadataJson(Assembly assembly)
    {
        var metadata = this._activitiesMetadataReader
            .ParseActivityMetadata(assembly);
        if (metadata != null)
        {
            this._activityMetadataRepository.Add(metadata);
        }
    }

    private static void RegisterMetadata(IJobExecuteArgs args, Type registerMetadataType, Assembly assembly)
    {
        // Checked once per assembly, so a cancel takes effect between assemblies.
        args.CancellationToken.ThrowIfCancellationRequested();
        // Only public, non-abstract classes implementing IRegisterMetadata are instantiated.
        // Activator.CreateInstance needs a public parameterless constructor, and a type without
        // one throws, which skips the rest of that assembly's types.
        foreach (var type in assembly.GetExportedTypes()
                     .Where(t => t is { IsClass: true, IsAbstract: false } && registerMetadataType.IsAssignableFrom(t)))
        {
            (Activator.CreateInstance(type) as IRegisterMetadata)?.Register();
        }
    }

    internal static void LoadWpf()
    {
        // Using typeof on FrameworkElement forces its WPF assembly to load; the string itself is
        // discarded.
        var fakeStringForTypeLoad = typeof(FrameworkElement).ToString();
    }

    /// <summary>
    /// Returns null after tracing a failure, so the caller drops that file and continues with the
    /// next.
    /// </summary>
    private Assembly TryLoadAssembly(string assemblyFile)
    {
        try
        {
            return this._assemblyLoader.Load(assemblyFile);
        }
        catch (Exception inner)
        {
            inner.Trace("Failed to load assembly: " + assemblyFile);
        }

        return null;
    }
}

/*
 * Host-side endpoint that carries out repair requests coming from the client process. Handshake
 * must come first: it builds the progress sink from the client's callback and, when given a parent
 * process id, attaches the parent-process monitor. StartServicesRepair then reads the project file
 * from disk, builds a detached model carrying the client's assemblies and packages, initializes
 * the assembly resolver with the model's references, and hands the project to the repair service.
 * The service passes itself as the IProgress, and each Report is forwarded to the client through
 * the sink.
 */
using System.IO.Abstractions;
using UiPath.Ipc;
using UiPath.Studio.AssemblyCompiler.Host.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Shared.Models.JobArgs;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;
using UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces;
using UiPath.Project;
using UiPath.Studio.Workflow.Shared;
using UiPath.Studio.Workflow.Shared.Project.ProjectTypes;

namespace UiPath.Studio.AssemblyCompilerHost.Services;

public sealed class AssemblyCompilerHostIpcService : IAssemblyCompilerHostIpcService, IIpcHandshake, IProjectAssemblyRepairService, IProgress<string>
{
    private readonly AssemblyCompilerHostIpcResponseService.Factory _callbackSinkFactory;
    private readonly CoreIpcMessageWrapper<HandshakeArgs>.Factory _messageWrapperFactory;
    private readonly IParentProcessMonitor _processMonitor;
    private readonly IFileSystem _fileSystem;
    private readonly IWorkflowProjectRepository _workflowProjectRepository;
    private readonly Func<IWorkflowProject, DetachedProjectModel> _detachedProjectModelFactory;
    /// <summary>
    /// Null until Handshake runs, and Report does nothing while it is null.
    /// </summary>
    private IAssemblyCompilerHostIpcResponseService _sink;
    private readonly IPackagerAssemblyResolver _packagerAssemblyResolver;
    private readonly IGeneratedAssembliesRepairService _generatedAssembliesRepairService;

    public AssemblyCompilerHostIpcService(AssemblyCompilerHostIpcResponseService.Factory callbackSinkFactory,
        CoreIpcMessageWrapper<HandshakeArgs>.Factory messageWrapperFactory,
        Func<IParentProcessMonitor> processMonitor,
        IFileSystem fileSystem,
        IWorkflowProjectRepository workflowProjectRepository,
        IGeneratedAssembliesRepairService generatedAssembliesRepairService,
        IPackagerAssemblyResolver packagerAssemblyResolver,
        Func<IWorkflowProject, DetachedProjectModel> detachedProjectModelFactory = null)
    {
        _callbackSinkFactory = callbackSinkFactory;
        _messageWrapperFactory = messageWrapperFactory;
        // The monitor factory is called once here, in the constructor. The null-conditional call
        // in HandshakeInternal covers the case where it returns null.
        _processMonitor = processMonitor();
        _fileSystem = fileSystem;
        _workflowProjectRepository = workflowProjectRepository;
        _generatedAssembliesRepairService = generatedAssembliesRepairService;
        _packagerAssemblyResolver = packagerAssemblyResolver;
        _detachedProjectModelFactory = detachedProjectModelFactory;
    }

    public Task<bool> Handshake(Message<HandshakeArgs> m) => HandshakeInternal(_messageWrapperFactory(m));

    Task IIpcHandshake.OnConnectionEstablished()
        => Task.CompletedTask;

    private Task<bool> HandshakeInternal(ICoreIpcMessage<HandshakeArgs> m)
    {
        var args = m.Payload;
        var callback = m.GetCallback<IAssemblyCompilerHostIpcCallback>();
        _sink = _callbackSinkFactory(callback);

        // Only handshakes that carry a parent process id get the monitor attached.
        if (args.ParentProcessId.HasValue)
        {
            _processMonitor?.Attach(args.ParentProcessId.Value);
        }

        // There is nothing asynchronous about the handshake, just return it as completed.
        return Task.FromResult(true);
    }

    public async Task<IEnumerable<string>> StartServicesRepair(AssemblyCompilerHostServerInitArgs args, CancellationToken ct = default)
    {
        // Needs _detachedProjectModelFactory, which defaults to null in the constructor.
        var model = GetDetachedProjectModel(args.ProjectPath, args.Assemblies, args.Packages);
        // Passing this as the progress sends the repair's progress through Report to the client.
        return await StartServicesRepair(model.InternalProject, model.ReferencedAssemblies, this, ct);
    }

    public async Task<IEnumerable<string>> StartServicesRepair(IWorkflowProject project,
                                                               IEnumerable<string> referencedAssemblies,
                                                               IProgress<string> progress,
                                                               CancellationToken ct = default)
    {
        // The resolver has to be initialized with the references before the repair begins.
        _packagerAssemblyResolver.Initialize(referencedAssemblies);
        return await _generatedAssembliesRepairService.RepairAllAssemblies(project, progress, ct);
    }

    private DetachedProjectModel GetDetachedProjectModel(string projectPath, string[] assemblies, ProjectPackage[] packages)
    {
        var project = ReadProject(projectPath);
        var model = _detachedProjectModelFactory(project);
        // The client's assemblies are added to the model and its packages replace the project's
        // package list, so the repair uses the client's view rather than only what the file on
        // disk declares.
        model.SetAdditionalReferencedAssemblies(assemblies);
        model.InternalProject.SetReferencedPackages(packages);
        return model;
    }

    private WorkflowProject ReadProject(string path)
    {
        var projectContent = _fileSystem.File.ReadAllText(path);
        // detach: false is passed as is. The model is detached afterwards through
        // _detachedProjectModelFactory.
        return _workflowProjectRepository.OpenProjectFromText(projectContent, path, detach: false);
    }

    /// <summary>
    /// The task from ReportProgress is discarded, so Report does not wait for the client to receive
    /// the update.
    /// </summary>
    public void Report(string value) => _sink?.ReportProgress(value);
}

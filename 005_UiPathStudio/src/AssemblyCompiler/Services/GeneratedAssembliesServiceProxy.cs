/*
 * Runs an assembly repair for a workflow project in a separate host process instead of in the
 * calling process. RepairAllAssemblies builds the init arguments from the project, resets per-run
 * state, starts the host executable and connects to it through the lazily created adapter, then
 * asks it to repair and passes its progress and cancellation through. A finally block unsubscribes
 * from the host's termination event and closes the connection, but only once a process id has come
 * back. The shared _taskCompletionSource holds the run's outcome: whichever of normal completion
 * or host exit calls TrySetResult first is kept.
 */
using System.IO.Abstractions;
using System.Reflection;
using UiPath.Project;
using UiPath.Studio.App.Project;
using UiPath.Studio.AssemblyCompiler.Host.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Shared.Models.JobArgs;
using UiPath.Studio.AssemblyCompilerHost.Shared.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Packaging;
using UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces;

namespace UiPath.Studio.AssemblyCompiler.Services;

public sealed class GeneratedAssembliesServiceProxy : GeneratedAssembliesRepairService
{
    private readonly IOutputLoggerService _outputLogger;
    /// <summary>
    /// Lazy so that Cleanup can check IsValueCreated and avoid building an adapter only to close
    /// it.
    /// </summary>
    private readonly Lazy<IAssemblyCompilerHostAdapter> _hostAdapter;
    private readonly Func<IProjectAssemblyRepairService> _repairServiceFactory;
    /// <summary>
    /// Recreated by Initialize on each run. It is completed with Exited by ProcessExited or with
    /// Finalized in the finally block, and the later TrySetResult has no effect.
    /// </summary>
    private TaskCompletionSource<RepairStatus> _taskCompletionSource;
    private enum RepairStatus { Finalized, Exited }

    public GeneratedAssembliesServiceProxy(IFileSystem fileSystem,
        IOutputLoggerService outputLogger,
        IAssemblyProviderCollection assemblyProviderCollection,
        Lazy<IAssemblyCompilerHostAdapter> hostAdapter,
        Func<IProjectAssemblyRepairService> repairServiceFactory) : base(fileSystem, assemblyProviderCollection)
        => (_outputLogger, _hostAdapter, _repairServiceFactory) = (outputLogger, hostAdapter, repairServiceFactory);

    public override Task<IEnumerable<string>> RepairAllAssemblies(IWorkflowProject project, IProgress<string> progress, CancellationToken ct = default)
        => RepairProjectInIsolation(project, progress, ct);

    private async Task<IEnumerable<string>> RepairProjectInIsolation(IWorkflowProject project, IProgress<string> progress, CancellationToken ct)
    {
        // ToArray snapshots the referenced assembly and package lists as they are when the call
        // starts.
        var initArgs = CreateRepairArgs(project.FilePath, project.ReferencedAssemblies.ToArray(), project.ReferencedPackages.ToArray());
        // A new GUID on each run becomes the server identity passed to ConnectToServer.
        var assemblyCompilerHostServerIdentity = Guid.NewGuid().ToString();
        // -1 means no connection was made. If InitializeConnectionToServer throws (for example
        // when the host executable is not found), processId stays -1 and the finally block skips
        // Cleanup.
        var processId = -1;
        // Runs before the try, so a connection left over from an earlier run is closed and a fresh
        // completion source is in place before anything else starts.
        Initialize(project);

        try
        {
            processId = await InitializeConnectionToServer(assemblyCompilerHostServerIdentity, project);

            return await RepairGeneratedAssemblies(initArgs, progress, ct);
        }
        finally
        {
            if (processId != -1)
            {
                Cleanup();
                // Cleanup has already detached ProcessExited at this point, so the result is
                // Finalized unless a host exit set Exited earlier.
                _taskCompletionSource?.TrySetResult(RepairStatus.Finalized);
            }
        }
    }

    private async Task<int> InitializeConnectionToServer(string assemblyCompilerHostServerIdentity, IWorkflowProject project)
    {
        _outputLogger.Log(new LogEventArgs(DateTime.Now, "Starting AssemblyCompilerHost process...", Models.LogLevel.Info));
        // The bin folder is chosen from the project's target framework, relative to the directory
        // of the running assembly.
        var targetBinDirectory = project.TargetFramework.GetTargetBinDirectory(_fileSystem, Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
        // A null result means no executable or portable command line was found. The exception
        // message is only the executable name.
        var platformSpecificExecutablePath = Studio.Ipc.Shared.Utilities.CommandLineUtils.GetExeOrPortableCommandLinePath(_fileSystem, targetBinDirectory, "UiPath.Studio.AssemblyCompiler.Host.exe")
       ?? throw new Exception("UiPath.Studio.AssemblyCompiler.Host.exe");
        // Subscribed before connecting, so a host that exits during startup is still recorded.
        // Cleanup removes this handler.
        _hostAdapter.Value.OnProcessTerminated += ProcessExited;

        return await _hostAdapter.Value.ConnectToServer(assemblyCompilerHostServerIdentity, "AssemblyCompilerHostClient", platformSpecificExecutablePath, true);
    }

    private async Task<IEnumerable<string>> RepairGeneratedAssemblies(AssemblyCompilerHostServerInitArgs initArgs, IProgress<string> progress, CancellationToken cancellationToken)
    {
        // Each job progress update is reduced to its AssembliesProviderName before being reported
        // to the caller's progress.
        return await _hostAdapter.Value.StartServicesRepair(initArgs, new AssemblyCompilerHostServiceCallArgs
        {
            CancellationToken = cancellationToken,
            OnProgressChanged = jobProgress => progress.Report(jobProgress.AssembliesProviderName)
        });
    }

    private static AssemblyCompilerHostServerInitArgs CreateRepairArgs(string projectPath, string[] assemblies, ProjectPackage[] packages) => new()
    {
        ProjectPath = projectPath,
        Assemblies = assemblies,
        Packages = packages
    };

    private void Initialize(IWorkflowProject project)
    {
        _taskCompletionSource = new TaskCompletionSource<RepairStatus>();
        Cleanup();
    }

    private void ProcessExited(object sender, EventArgs e) =>
        _taskCompletionSource?.TrySetResult(RepairStatus.Exited);

    private void Cleanup()
    {
        if (!_hostAdapter.IsValueCreated)
        {
            return;
        }

        _hostAdapter.Value.OnProcessTerminated -= ProcessExited;
        // Blocks until Close finishes. Any exception it throws comes out of the finally block in
        // RepairProjectInIsolation.
        _hostAdapter.Value.Close().GetAwaiter().GetResult();
    }
}

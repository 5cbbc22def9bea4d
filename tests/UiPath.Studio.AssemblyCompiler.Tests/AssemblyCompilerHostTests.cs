/*
 * Tests the repair of a project's generated assemblies on a temporary project named Greeter that
 * holds one coded workflow class. The service side is the compiler host registry on
 * _serviceLocator, served on a fresh pipe. The client side is _clientServiceLocator, which holds
 * both that registry and the client configuration, so it can build the IPC factory and the repair
 * service. Progress strings from either path, the IPC callback or an IProgress recorder, land in
 * _progress under a lock. Each successful repair is expected to produce
 * .local/GeneratedAssemblies/Greeter.CodedWorkflows.dll and a single "Coded workflows" progress
 * entry.
 */
using System.Diagnostics;
using System.Reflection;
using UiPath.Ipc;
using UiPath.Project;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.AssemblyCompiler.Host.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Services;
using UiPath.Studio.AssemblyCompilerHost.Shared.Models.JobArgs;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.JitAssemblyCompiler.AssemblyGeneration.Interfaces;

namespace UiPath.Studio.AssemblyCompiler.Tests;

// The repair of a project's generated assemblies, on a project made in a temporary folder (project.json and a
// coded workflow): served by the host's own registry on a pipe of the test's own, or through the client proxy,
// which starts the real host process.
public sealed class AssemblyCompilerHostTests : IDisposable
{
    private readonly string _project = Directory.CreateTempSubdirectory("assembly-compiler").FullName;
    private readonly IServiceLocator _serviceLocator = ServiceLocator.New();
    private readonly IServiceLocator _clientServiceLocator = ServiceLocator.New();
    private readonly List<string> _progress = [];

    public AssemblyCompilerHostTests()
    {
        // The project name Greeter is what the expected assembly name Greeter.CodedWorkflows.dll
        // is built from.
        File.WriteAllText(Path.Combine(_project, "project.json"), """{ "name": "Greeter", "targetFramework": "Portable", "dependencies": {} }""");
        Directory.CreateDirectory(Path.Combine(_project, "Workflows"));
        // A single class with one method, so the generated assembly must hold the type
        // Greeter.Greeting.
        File.WriteAllText(Path.Combine(_project, "Workflows", "Greeting.cs"),
            "namespace Greeter { public class Greeting { public string Execute(string name) => $\"Hello, {name}!\"; } }");
        AssemblyCompilerHost.Configuration.ServiceRegistry.Register(_serviceLocator);
        // The client locator gets the host registry for the factory type, and the registry below
        // for the repair service.
        AssemblyCompilerHost.Configuration.ServiceRegistry.Register(_clientServiceLocator);
        Configuration.ServiceRegistry.Register(_clientServiceLocator);
    }

    public void Dispose()
    {
        // Both locators are disposed before the project folder is deleted.
        _serviceLocator.Dispose();
        _clientServiceLocator.Dispose();
        Directory.Delete(_project, true);
    }

    [Fact]
    public async Task HostRepairsTheProjectsGeneratedAssembliesAndReportsEachProvider()
    {
        var host = await ConnectToHost();
        // The host's assembly resolver listens before its first repair: an assembly found nowhere is not found.
        Assert.Throws<FileNotFoundException>(() => Assembly.Load("Greeter.Missing"));

        // The result lists the paths of the generated assemblies.
        var generated = await host.StartServicesRepair(Args(Path.Combine(_project, "project.json")));

        var assembly = Assert.Single(generated);
        Assert.Equal(Path.Combine(_project, ".local", "GeneratedAssemblies", "Greeter.CodedWorkflows.dll"), assembly);
        // LoadFile loads the generated dll from that path, and the class written in the
        // constructor must be found inside it.
        Assert.Equal("Greeter.Greeting", Assembly.LoadFile(assembly).GetType("Greeter.Greeting")?.FullName);
        // Progress arrives through ProgressCallback, one entry per provider; here there is just
        // one.
        Assert.Equal(["Coded workflows"], _progress);
    }

    [Fact]
    public async Task HostReportsAMissingProjectFileToTheCaller()
    {
        var host = await ConnectToHost();

        // The error crosses the pipe as a RemoteException that carries the original exception
        // type's full name and its message.
        var error = await Assert.ThrowsAsync<RemoteException>(() => host.StartServicesRepair(Args(Path.Combine(_project, "none.json"))));

        Assert.Equal(typeof(FileNotFoundException).FullName, error.Type);
        Assert.Contains("none.json", error.Message);
    }

    // Off Windows the host reads files through the portable file system, which turns '\' into '/'.
    [Fact]
    public async Task HostReadsAProjectPathWrittenWithWindowsSeparators()
    {
        // On Windows the test returns early and counts as passed.
        if (OperatingSystem.IsWindows())
            return;
        var host = await ConnectToHost();

        // The separator before project.json is a backslash, while the folder part uses the
        // platform's own separator.
        var generated = await host.StartServicesRepair(Args(_project + "\\project.json"));

        Assert.Equal([Path.Combine(_project, ".local", "GeneratedAssemblies", "Greeter.CodedWorkflows.dll")], generated);
    }

    [Fact]
    public async Task ProxyRepairsTheProjectInAHostProcessItStarts()
    {
        var projectPath = Path.Combine(_project, "project.json");
        // The project is opened from its text, with its path, so the repair service has the
        // project object it works on.
        var project = new WorkflowProjectRepository().OpenProjectFromText(File.ReadAllText(projectPath), projectPath, detach: false);
        var repairService = _clientServiceLocator.ResolveType<IGeneratedAssembliesRepairService>();

        // The repair service starts the host process itself, and progress reaches the Recorder.
        var generated = await repairService.RepairAllAssemblies(project, new Recorder(_progress));

        Assert.Equal([Path.Combine(_project, ".local", "GeneratedAssemblies", "Greeter.CodedWorkflows.dll")], generated);
        Assert.True(File.Exists(generated.Single()));
        Assert.Equal(["Coded workflows"], _progress);
        // Every matching host process must exit within five seconds. The list is found through
        // /proc; where that does not exist nothing matches, and Assert.All over an empty list
        // passes.
        Assert.All(HostProcesses(), host => Assert.True(host.WaitForExit(5000)));
    }

    /// <summary>The running host processes (Linux: the ones whose command line names the host).</summary>
    private static IEnumerable<Process> HostProcesses() => Process.GetProcessesByName("dotnet").Where(p =>
        File.Exists($"/proc/{p.Id}/cmdline") && File.ReadAllText($"/proc/{p.Id}/cmdline").Contains("UiPath.Studio.AssemblyCompiler.Host"));

    private async Task<IAssemblyCompilerHostIpcService> ConnectToHost()
    {
        var endpoint = "AssemblyCompilerHostTests-" + Guid.NewGuid().ToString("N");
        // The server task is not awaited; it serves until _serviceLocator is disposed.
        _ = _serviceLocator.ResolveType<IIpcServer>().RunServer(endpoint);
        // The factory is a delegate from the client locator. Handing it ProgressCallback is what
        // routes the host's progress into _progress.
        var factory = _clientServiceLocator.ResolveType<AssemblyCompilerHostIpcFactory.Factory>()("Tests", new ProgressCallback(_progress), null);
        return await factory.CreateProxy(endpoint, exeLocation: null, ownsServerInstance: false);
    }

    /// <summary>
    /// The project path only, with no extra assemblies or packages.
    /// </summary>
    private static AssemblyCompilerHostServerInitArgs Args(string projectPath) => new() { ProjectPath = projectPath, Assemblies = [], Packages = [] };

    private sealed class ProgressCallback(List<string> progress) : IAssemblyCompilerHostIpcCallback
    {
        public Task<bool> ReportProgress(string value)
        {
            // Callbacks can come from pipe threads, so every write to the shared list takes its
            // lock.
            lock (progress)
                progress.Add(value);
            // Returns true to acknowledge each progress report.
            return Task.FromResult(true);
        }
    }

    private sealed class Recorder(List<string> progress) : IProgress<string>
    {
        public void Report(string value)
        {
            // The same lock as ProgressCallback, since both write to the one list.
            lock (progress)
                progress.Add(value);
        }
    }
}

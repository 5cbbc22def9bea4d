/*
 * Client-side factory that describes how to launch and address the assembly compiler host. It
 * gives the executable name and turns the endpoint, the current UI culture and the log file into a
 * command line through the same CliOptions type that Program.MainAsync parses. FormatEndpoint
 * derives endpoint names for additional instances.
 */
using System.IO.Abstractions;
using CommandLine;
using UiPath.Studio.AssemblyCompiler.Host.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;
using UiPath.Studio.AssemblyCompilerHost.Shared.CLI;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.AssemblyCompilerHost.Services;

public sealed class AssemblyCompilerHostIpcFactory : IpcFactoryBase<IAssemblyCompilerHostIpcService, IAssemblyCompilerHostIpcCallback>, IAssemblyCompilerHostIpcFactory
{
    private readonly string _nlogConfigFile;

    public AssemblyCompilerHostIpcFactory(string friendlyName,
        IAssemblyCompilerHostIpcCallback callback,
        IProcessObserver processObserver,
        IFileSystem fileSystem,
        IProcessService processService,
        string nLogConfigFile)
        : base(friendlyName, callback, processObserver, new IpcFactoryBaseServices(fileSystem, processService))
    {
        _nlogConfigFile = nLogConfigFile;
    }

    protected override string AppName => "UiPath.Studio.AssemblyCompiler.Host.exe";

    /// <summary>
    /// The culture is read from the calling thread when this runs, so the host shows the UI
    /// language that was active at launch time. A null _nlogConfigFile leaves LogFile unset.
    /// </summary>
    protected override string FormatArguments(string endpoint)
    {
        var options = new CliOptions
        {
            Culture = Thread.CurrentThread.CurrentUICulture.Name,
            Endpoint = endpoint,
            LogFile = _nlogConfigFile
        };
        return Parser.Default.FormatCommandLine(options);
    }

    /// <summary>
    /// Indices 0 and 1 return the endpoint unchanged, and higher ones get a suffix. For example
    /// ("ep", 1) gives "ep" and ("ep", 3) gives "ep-3".
    /// </summary>
    public static string FormatEndpoint(string endpoint, uint index) => index < 2 ? endpoint : $"{endpoint}-{index}";

    /// <summary>
    /// Delegate form of the constructor that takes only the per-instance values. fileSystem and
    /// processService are not part of it, and nLogConfigFile defaults to null.
    /// </summary>
    public delegate IAssemblyCompilerHostIpcFactory Factory(string friendlyName,
        IAssemblyCompilerHostIpcCallback callback,
        IProcessObserver processObserver,
        string nLogConfigFile = null);
}

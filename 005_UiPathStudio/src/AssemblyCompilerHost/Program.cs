/*
 * Entry point of the host process. It parses the command line that
 * AssemblyCompilerHostIpcFactory.FormatArguments produces, sets up logging and culture, registers
 * services, and then serves IPC on the given endpoint until RunServer returns.
 */
using System.Diagnostics;
using System.Globalization;
using CommandLine;
using NLog;
using UiPath.Studio.AssemblyCompilerHost.Shared.CLI;
using UiPath.Studio.App;
using UiPath.Studio.App.Logging;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.AssemblyCompilerHost.Configuration;
using UiPath.Studio.AssemblyCompilerHost.Services;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.AssemblyCompilerHost;
public static class Program
{
    [STAThread]
    public static void Main(string[] args)
    {
        try
        {
            // Blocks the STA thread until the async pipeline ends. A failure arrives wrapped by
            // Wait, is traced with ToString and the logs are flushed, and Main then returns
            // normally.
            MainAsync(args).Wait();
        }
        catch (Exception ex) 
        {
            Trace.TraceError(ex.ToString());
            LogManager.Flush();
        }
    }

    public static async Task MainAsync(string[] args)
    {
        CliOptions options = null;
        // options is assigned only when parsing succeeds. On bad arguments it stays null and
        // nothing runs.
        Parser.Default.ParseArguments<CliOptions>(args)
            .WithParsed(o => options = o);

        if (options != null)
        {
            StudioLogManager.InitializeForStandalone(options.LogFile, typeof(Program).Assembly.GetName().Name!);
            await Run(options);
        }
    }

    private static async Task Run(CliOptions options)
    {
        var serviceLocator = ServiceLocator.New();
        ServiceRegistry.Register(serviceLocator);

        // Formatting culture is invariant, while the UI culture follows the client's culture name
        // if one was passed.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        if (!string.IsNullOrEmpty(options.Culture))
        {
            CultureInfo.CurrentUICulture = new CultureInfo(options.Culture);
        }

        var ipcServer = serviceLocator.ResolveType<IIpcServer>();
        // With index 1, FormatEndpoint returns options.Endpoint unchanged.
        var endpointName = AssemblyCompilerHostIpcFactory.FormatEndpoint(options.Endpoint, 1);
        await ipcServer.RunServer(endpointName);
    }
}

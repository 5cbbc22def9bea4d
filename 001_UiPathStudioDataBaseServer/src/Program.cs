/*
 * Starts the database server process: parses command-line options, registers services, sets
 * cultures, then runs one IPC server per requested endpoint until all of them finish. Main blocks
 * on MainAsync, and any failure is traced and the logs are flushed instead of escaping.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading.Tasks;
using UiPath.Studio.App;
using UiPath.Studio.Ipc.Shared;
using CommandLine;
using UiPath.Studio.App.Logging;
using UiPath.Studio.DataBaseServer.Services;
using UiPath.Studio.DataBaseServer.Shared.Models;
using UiPath.Studio.DataBaseServer.Shared.Services;
using UiPath.Studio.JitAssemblyCompiler;
using UiPath.Studio.Workflow.CodeAnalysis;
using UiPath.Studio.Workflow.Shared;
using LogLevel = UiPath.Studio.App.Logging.LogLevel;

namespace UiPath.Studio.DataBaseServer
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            try
            {
                MainAsync(args).Wait();
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                LogManager.Flush();
            }
        }

        public static async Task MainAsync(string[] args)
        {
            StudioLogManager.Initialize(typeof(Program).Assembly.GetName().Name);
            CliOptions options = null;
            CommandLine.Parser.Default.ParseArguments<CliOptions>(args)
                .WithParsed(o => { options = o; });
            // WithParsed runs only when parsing succeeds, so options stays null on bad arguments
            // and the process returns without starting any server.
            if (options == null) return;
            await Run(options);
        }

        private static async Task Run(CliOptions options)
        {
            var serviceLocator = UiPath.Studio.App.ServiceLocator.ServiceLocator.New();
            ServiceRegistry.Register(serviceLocator);

            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            if (!string.IsNullOrEmpty(options.Culture))
                CultureInfo.CurrentUICulture = new CultureInfo(options.Culture);

            // Without an endpoint count one server runs; a count of 0 starts none, and WhenAll
            // below completes at once.
            var count = options.EndpointCount ?? 1;
            var tasks = new System.Collections.Generic.List<Task>(count);
            for (uint index = 0; index < count; index++)
            {
                // IIpcServer is registered as a singleton, so every iteration calls RunServer on
                // the same instance, with endpoint suffixes numbered from 1; for example, a count
                // of 3 gives 1, 2 and 3.
                tasks.Add(serviceLocator.ResolveType<IIpcServer>().RunServer(DataBaseIpcFactory.FormatEndpoint(options.Endpoint, index + 1)));
            }

            await Task.WhenAll(tasks);
        }
    }
}

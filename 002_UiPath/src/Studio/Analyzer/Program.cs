/*
 * Entry point of the analyzer process, which runs in one of two modes chosen by the command line.
 * Main opens an end-to-end tracing scope and blocks on MainAsync, which initializes logging and
 * checks the print flag. With the flag set, the governance rules configuration is built as JSON
 * and written to the console. Without it, the full analyzer options are parsed and Run registers
 * services, applies the culture and an optional database connection, then blocks while serving IPC
 * requests.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using CommandLine;
using System.Windows;
using Microsoft.CodeAnalysis;
using UiPath.Studio.Analyzer.Configuration;
using UiPath.Analyzer.Shared.Models;
using UiPath.Studio.App.Logging;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Platform.Contracts;
using UiPath.Analyzer.Shared.Service;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared.Governance.Models;
using UiPath.Packaging.E2ETracing;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Workflow.Analyzer.Service;

namespace UiPath.Studio.Analyzer
{
    public static class Program
    {
        private sealed class AnalyzerPrintOptions: BaseCliOptions
        {
            [Option('g', "print_governed_rules", Required = false, Default = false, HelpText = "Prints governed rules")]
            public bool PrintGovernedRules { get; set; }

            [Option('k', "profile_key", Required = false, Default = null, HelpText = "The profile key")]
            public string? ProfileKey { get; set; }
        }

        [STAThread]
        public static void Main(string[] args)
        {
            using (MainE2EScope.Create().SetMain())
            {
                BaseCliOptions? options = null;
                new Parser(s => s.IgnoreUnknownArguments = true).ParseArguments<BaseCliOptions>(args)
                    .WithParsed(o => options = o);

                try
                {
                    // Blocking here keeps the STA thread alive until the async work ends; a
                    // failure arrives wrapped in an AggregateException, whose ToString still
                    // includes the inner error.
                    MainAsync(args).Wait();
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                    // Flushing pushes the traced error out to the logs before the process ends.
                    LogManager.Flush();
                }
            }
        }

        public static async Task MainAsync(string[] args)
        {
            StudioLogManager.Initialize(typeof(Program).Assembly.GetName().Name);

            var printOptions = new AnalyzerPrintOptions();
            new Parser(s => s.IgnoreUnknownArguments = true).ParseArguments<AnalyzerPrintOptions>(args)
                .WithParsed(a => printOptions = a);

            if (printOptions.PrintGovernedRules)
            {
                // When no profile key is passed, the Development profile is used.
                var json = (await PrintAsync(printOptions.ProfileKey ?? "Development"));
                Console.OutputEncoding = System.Text.Encoding.UTF8;
                Console.WriteLine(json);
            }
            else
            {
                // The default parser does not ignore unknown arguments, so a parse error means Run
                // is never called and the process simply exits.
                Parser.Default.ParseArguments<AnalyzerCliOptions>(args)
                    .WithParsed(Run);
            }
        }

        private static async Task<string> PrintAsync(string profileKey)
        {
            ServicesConfiguration.Register();

            var govRulesConfigGenerator = ServicesConfiguration.ServiceLocator.ResolveType<GovernanceRulesConfigPrinter>();

            var json = govRulesConfigGenerator.PrintAll();
            // A configuration file takes precedence; the profile-based rules are loaded only when
            // PrintAll finds no file configuration and returns null.
            json ??= await govRulesConfigGenerator.PrintAsync(profileKey);

            return json;
        }

        internal static void Run(AnalyzerCliOptions options)
        {
            ServicesConfiguration.Register();

            if (!string.IsNullOrEmpty(options.Culture))
            {
                CultureInfo.CurrentUICulture = new CultureInfo(options.Culture);
            }

            var dataBaseConnectionService = ServicesConfiguration.ServiceLocator.ResolveType<IEstablishDataBaseConnectionService>();

            if (!string.IsNullOrEmpty(options.DatabaseEndpoint))
            {
                dataBaseConnectionService.Connect(options);
            }

            var ipcServer = ServicesConfiguration.ServiceLocator.ResolveType<IIpcServer>();
            // Waiting on the server task makes the process live exactly as long as the IPC server
            // runs.
            ipcServer.RunServer(options.Endpoint).Wait();
        }
    }
}

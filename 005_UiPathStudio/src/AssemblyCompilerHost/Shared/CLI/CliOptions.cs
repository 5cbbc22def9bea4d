/*
 * Command-line options for the host: the base options plus an optional NLog configuration file
 * path.
 */
using CommandLine;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.AssemblyCompilerHost.Shared.CLI
{
    public sealed class CliOptions : BaseCliOptions
    {
        [Option("nlog-config-file", Required = false, HelpText = "NLog config file path.")]
        public string LogFile { get; set; }
    }
}

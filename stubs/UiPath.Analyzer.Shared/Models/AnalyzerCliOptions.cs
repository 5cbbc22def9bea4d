// Stand-in for the analyzer's command-line options (UiPath.Analyzer.Shared.Models).
using CommandLine;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Analyzer.Shared.Models;

public class AnalyzerCliOptions : BaseCliOptions
{
    [Option("database", Required = false, HelpText = "The pipe of the workflow database server to read workflow models from.")]
    public string DatabaseEndpoint { get; set; }
}

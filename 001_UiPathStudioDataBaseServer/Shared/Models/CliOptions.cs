using CommandLine;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.DataBaseServer.Shared.Models;

/// <summary>The server's command line: the endpoint and culture, and how many endpoints to serve.</summary>
public sealed class CliOptions : BaseCliOptions
{
    [Option("endpoint-count", Required = false, HelpText = "The number of endpoints to serve: <endpoint>, <endpoint>-2, ...")]
    public int? EndpointCount { get; set; }
}

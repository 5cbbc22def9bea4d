// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared): the options every service is started with.
using CommandLine;

namespace UiPath.Studio.Ipc.Shared;

public class BaseCliOptions
{
    [Option("endpoint", Required = false, HelpText = "The name of the pipe to serve on.")]
    public string Endpoint { get; set; }

    [Option("culture", Required = false, HelpText = "The UI culture, e.g. en-US.")]
    public string Culture { get; set; }
}

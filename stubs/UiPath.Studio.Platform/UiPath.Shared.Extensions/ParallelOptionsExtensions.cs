// Stand-in for the platform's shared helpers (UiPath.Shared.Extensions): how parallel a walk over a folder may be.
namespace UiPath.Shared.Extensions;

public static class ParallelOptionsExtensions
{
    /// <summary>One worker per core on a local folder; two on a network share, whose reads are slow to run side by side.</summary>
    public static ParallelOptions GetDefaultParallelOptionsForNetworkPaths(this string path)
        => new() { MaxDegreeOfParallelism = path != null && path.StartsWith(@"\\") ? 2 : Environment.ProcessorCount };
}

// Stand-in for the end-to-end tracing package (UiPath.Packaging.E2ETracing), on System.Diagnostics.Activity.
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace UiPath.Packaging.E2ETracing;

public static class E2ETracing
{
    public static Tracer Tracer { get; } = new();
}

public sealed class Tracer
{
    /// <summary>Traces a child of the current activity until disposed; nothing while tracing is suppressed.</summary>
    public IDisposable TraceActivity([CallerMemberName] string name = null)
    {
        if (SuppressTracing.IsSuppressed)
            return new SuppressTracing.Scope(() => { });
        var activity = new Activity(name).Start();
        return new SuppressTracing.Scope(() => activity.Stop());
    }
}

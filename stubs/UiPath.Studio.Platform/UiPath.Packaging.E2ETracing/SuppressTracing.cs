// Stand-in for the end-to-end tracing package (UiPath.Packaging.E2ETracing), on System.Diagnostics.Activity.
using System.Diagnostics;

namespace UiPath.Packaging.E2ETracing;

/// <summary>While a suppression is open, no activity is traced and none is current.</summary>
public static class SuppressTracing
{
    private static readonly AsyncLocal<int> Depth = new();

    internal static bool IsSuppressed => Depth.Value > 0;

    public static IDisposable Suppress(string reason = null)
    {
        var current = Activity.Current;
        Activity.Current = null;
        Depth.Value++;
        return new Scope(() =>
        {
            Depth.Value--;
            Activity.Current = current;
        });
    }

    internal sealed class Scope(Action onDispose) : IDisposable
    {
        public void Dispose() => onDispose();
    }
}

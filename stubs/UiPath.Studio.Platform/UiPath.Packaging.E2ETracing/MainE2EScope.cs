// Stand-in for the end-to-end tracing package (UiPath.Packaging.E2ETracing), on System.Diagnostics.Activity.
using System.Diagnostics;

namespace UiPath.Packaging.E2ETracing;

/// <summary>The activity that spans a program's run; the activities traced during the run are its children.</summary>
public sealed class MainE2EScope : IDisposable
{
    private MainE2EScope(Activity activity)
    {
        Activity = activity;
    }

    public Activity Activity { get; }

    public static MainE2EScope Create()
        => new(new Activity(Process.GetCurrentProcess().ProcessName));

    public MainE2EScope SetMain()
    {
        Activity.Start();
        return this;
    }

    public void Dispose() => Activity.Stop();
}

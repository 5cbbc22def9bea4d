// Stand-in for the workflow runtime's ActivityXamlServices: loads a workflow file into activities.
namespace System.Activities.XamlIntegration;

public static class ActivityXamlServices
{
    /// <summary>Loads a workflow file. A root with x:Class gives a DynamicActivity whose Implementation builds the body.</summary>
    public static Activity Load(string fileName)
    {
        using var stream = File.OpenRead(fileName);
        return Load(stream);
    }

    /// <summary>Loads a workflow from XAML text in a stream.</summary>
    public static Activity Load(Stream stream) => new XamlActivityReader().Load(stream);
}

// Stand-in for the designer's activity metadata set-up (UiPath.Studio.Workflow.ActivitiesMetadata): the dispatcher
// designer metadata is registered on, and the default designer attributes, which only a designer surface uses.
using System.Windows.Threading;

namespace UiPath.Studio.Workflow.ActivitiesMetadata;

public static class DispatcherFactory
{
    public static Dispatcher Create() => Dispatcher.CurrentDispatcher;
}

public static class DefaultActivitiesMetadata
{
    public static void RegisterDefaultAttributes(string profileKey)
    {
    }
}

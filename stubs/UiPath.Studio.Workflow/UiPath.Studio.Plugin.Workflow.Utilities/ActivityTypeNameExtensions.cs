// Stand-in for the designer's workflow helpers (UiPath.Studio.Plugin.Workflow.Utilities).
namespace UiPath.Studio.Plugin.Workflow.Utilities;

public static class ActivityTypeNameExtensions
{
    /// <summary>The name an activity is searched by in the toolbox: its type name with no generic arity.</summary>
    public static string GetSearchClassNameFromActivityType(this Type activityType)
    {
        var name = activityType.Name;
        var tick = name.IndexOf('`');
        return tick < 0 ? name : name.Substring(0, tick);
    }
}

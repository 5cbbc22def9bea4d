// Stand-in for the workflow runtime's WorkflowInspectionServices: gives every activity of a tree its id and finds one by id.
using System.Collections;
using System.Reflection;

namespace System.Activities;

public static class WorkflowInspectionServices
{
    /// <summary>Gives the root the id "1" and each child the id of its parent plus "." and its position: "1.1", "1.2", "1.1.1", ...
    /// A DynamicActivity's child is its body, built once here.</summary>
    public static void CacheMetadata(Activity rootActivity)
    {
        rootActivity.Id = "1";
        rootActivity.Parent = null;
        AssignIds(rootActivity, new HashSet<object>(ReferenceEqualityComparer.Instance) { rootActivity });
    }

    /// <summary>Finds the activity with the given id in the tree under root, caching metadata first if that was not done.</summary>
    public static Activity Resolve(Activity root, string id)
    {
        if (root.Id == null)
            CacheMetadata(root);
        return Find(root, id, new HashSet<object>(ReferenceEqualityComparer.Instance))
               ?? throw new ArgumentException($"No activity with id '{id}' was found.", nameof(id));
    }

    private static void AssignIds(Activity activity, HashSet<object> done)
    {
        var position = 0;
        foreach (var child in GetChildren(activity))
        {
            if (!done.Add(child))
                continue;
            child.Id = activity.Id + "." + ++position;
            child.Parent = activity;
            AssignIds(child, done);
        }
    }

    private static Activity Find(Activity activity, string id, HashSet<object> seen)
    {
        if (activity.Id == id)
            return activity;
        foreach (var child in GetChildren(activity))
            if (seen.Add(child) && Find(child, id, seen) is { } found)
                return found;
        return null;
    }

    /// <summary>The activities an activity holds, in property order: directly, in collections, and inside the workflow
    /// elements that are not activities themselves (arguments, variables, delegates, flow nodes, states, catches, ...).</summary>
    internal static List<Activity> GetChildren(Activity activity)
    {
        var found = new List<Activity>();
        if (activity is DynamicActivity dynamicActivity)
        {
            dynamicActivity.CachedBody ??= dynamicActivity.Implementation?.Invoke();
            if (dynamicActivity.CachedBody != null)
                found.Add(dynamicActivity.CachedBody);
            return found;
        }

        CollectMembers(activity, found, new HashSet<object>(ReferenceEqualityComparer.Instance) { activity });
        return found;
    }

    private static void CollectMembers(object owner, List<Activity> found, HashSet<object> seen)
    {
        foreach (var property in owner.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            if (property.CanRead && property.GetIndexParameters().Length == 0)
                Collect(property.GetValue(owner), found, seen);
    }

    private static void Collect(object value, List<Activity> found, HashSet<object> seen)
    {
        switch (value)
        {
            case null or string or Type:
                return;
            case Activity activity:
                if (seen.Add(activity))
                    found.Add(activity);
                return;
            case IEnumerable items:
                foreach (var item in items)
                    Collect(item, found, seen);
                return;
        }

        var type = value.GetType();
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
        {
            Collect(type.GetProperty("Key").GetValue(value), found, seen);
            Collect(type.GetProperty("Value").GetValue(value), found, seen);
        }
        else if (type.Assembly == typeof(Activity).Assembly && seen.Add(value))
            CollectMembers(value, found, seen);
    }
}

// Stand-in for the workflow runtime's DynamicActivity: the activity a workflow file with x:Class loads into.
using System.Collections.ObjectModel;

namespace System.Activities;

public sealed class DynamicActivity : Activity
{
    /// <summary>The workflow's class name (x:Class).</summary>
    public string Name { get; set; }

    /// <summary>The workflow's arguments and properties (x:Members).</summary>
    public KeyedCollection<string, DynamicActivityProperty> Properties { get; } = new DynamicActivityPropertyCollection();

    /// <summary>Builds the workflow's body anew at each call.</summary>
    public Func<Activity> Implementation { get; set; }

    /// <summary>The body built by WorkflowInspectionServices.CacheMetadata.</summary>
    internal Activity CachedBody { get; set; }

    private sealed class DynamicActivityPropertyCollection : KeyedCollection<string, DynamicActivityProperty>
    {
        protected override string GetKeyForItem(DynamicActivityProperty item) => item.Name;
    }
}

public class DynamicActivityProperty
{
    public string Name { get; set; }

    /// <summary>The declared type, e.g. InArgument&lt;string&gt; for an argument.</summary>
    public Type Type { get; set; }

    /// <summary>The default: an Argument for argument types, else a plain value.</summary>
    public object Value { get; set; }
}

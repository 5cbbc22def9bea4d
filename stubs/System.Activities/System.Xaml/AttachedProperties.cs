// Stand-in for the XAML services' attachable-property store: values attached to any object under an "Owner.Member" name.
using System.Runtime.CompilerServices;

namespace System.Xaml;

internal static class AttachedProperties
{
    private static readonly ConditionalWeakTable<object, Dictionary<string, object>> Store = new();

    public static void Set(object target, string name, object value)
    {
        var values = Store.GetOrCreateValue(target);
        lock (values)
            values[name] = value;
    }

    public static bool TryGet(object target, string name, out object value)
    {
        value = null;
        if (target == null || !Store.TryGetValue(target, out var values))
            return false;
        lock (values)
            return values.TryGetValue(name, out value);
    }
}

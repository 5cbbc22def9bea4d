// Stand-in for the ReflectionMagic library: reads an object's members, public or not, through `dynamic`.
using System.Dynamic;
using System.Reflection;

namespace ReflectionMagic;

public static class PrivateReflectionDynamicObjectExtensions
{
    public static dynamic AsDynamic(this object value) => value == null ? null : new PrivateReflectionDynamicObject(value);
}

/// <summary>Member reads give the member's value, wrapped again unless it is null, a string or a primitive.</summary>
public sealed class PrivateReflectionDynamicObject(object realObject) : DynamicObject
{
    private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

    public object RealObject { get; } = realObject;

    public override bool TryGetMember(GetMemberBinder binder, out object result)
    {
        if (binder.Name == nameof(RealObject))
        {
            result = RealObject;
            return true;
        }

        for (var type = RealObject.GetType(); type != null; type = type.BaseType)
        {
            var property = type.GetProperty(binder.Name, Flags);
            var field = property == null ? type.GetField(binder.Name, Flags) : null;
            if (property == null && field == null)
                continue;
            var value = property != null ? property.GetValue(RealObject) : field.GetValue(RealObject);
            result = value is null or string || value.GetType().IsPrimitive ? value : new PrivateReflectionDynamicObject(value);
            return true;
        }

        result = null;
        return false;
    }

    public override bool TryConvert(ConvertBinder binder, out object result)
    {
        result = RealObject;
        return binder.Type.IsInstanceOfType(RealObject);
    }
}

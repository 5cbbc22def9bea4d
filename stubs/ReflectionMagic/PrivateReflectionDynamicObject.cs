// Stand-in for the ReflectionMagic library: dynamic access to an object's public and non-public members.
using System.Dynamic;
using System.Reflection;

namespace ReflectionMagic;

public static class PrivateReflectionDynamicObjectExtensions
{
    /// <summary>Wraps the object so that its properties and fields, public or not, can be read dynamically.</summary>
    public static dynamic AsDynamic(this object o) => PrivateReflectionDynamicObject.Wrap(o);
}

public sealed class PrivateReflectionDynamicObject : DynamicObject
{
    private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private PrivateReflectionDynamicObject(object realObject)
    {
        RealObject = realObject;
    }

    public object RealObject { get; }

    // Strings and primitives come back as they are; other values stay wrapped, RealObject unwraps them.
    internal static object Wrap(object o)
        => o == null || o is string || o.GetType().IsPrimitive || o is PrivateReflectionDynamicObject ? o : new PrivateReflectionDynamicObject(o);

    public override bool TryGetMember(GetMemberBinder binder, out object result)
    {
        if (binder.Name == nameof(RealObject))
        {
            result = RealObject;
            return true;
        }

        for (var type = RealObject.GetType(); type != null; type = type.BaseType)
        {
            var property = type.GetProperty(binder.Name, Flags | BindingFlags.DeclaredOnly);
            if (property != null && property.GetIndexParameters().Length == 0)
            {
                result = Wrap(property.GetValue(RealObject));
                return true;
            }

            var field = type.GetField(binder.Name, Flags | BindingFlags.DeclaredOnly);
            if (field != null)
            {
                result = Wrap(field.GetValue(RealObject));
                return true;
            }
        }

        result = null;
        return false;
    }

    public override bool TryConvert(ConvertBinder binder, out object result)
    {
        result = RealObject;
        return binder.Type.IsInstanceOfType(RealObject);
    }

    public override string ToString() => RealObject.ToString();
}

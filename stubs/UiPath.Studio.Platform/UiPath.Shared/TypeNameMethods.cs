// Stand-in for the platform's shared helpers (UiPath.Shared).
namespace UiPath.Shared;

public static class TypeNameMethods
{
    /// <summary>The type an assembly-qualified name names, or null when it cannot be loaded.</summary>
    public static Type GetTypeSafe(this string typeName)
    {
        try
        {
            return string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName, false);
        }
        catch (Exception)
        {
            return null;
        }
    }
}

// Stand-in for the workflow runtime's text-expression support: TextExpression's attached namespaces and references,
// ITextExpression, Literal<T> and AssemblyReference.
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Markup;
using System.Xaml;

namespace System.Activities.Expressions;

public static class TextExpression
{
    private const string Namespaces = "TextExpression.NamespacesForImplementation";
    private const string References = "TextExpression.ReferencesForImplementation";

    /// <summary>The namespaces imported for the workflow's body; an empty list, kept on the target, when none were set.</summary>
    public static IList<string> GetNamespacesForImplementation(object target) => GetOrCreate<string>(target, Namespaces);

    public static void SetNamespacesForImplementation(object target, IList<string> namespaces) => AttachedProperties.Set(target, Namespaces, namespaces);

    /// <summary>The assemblies referenced by the workflow's body; an empty list, kept on the target, when none were set.</summary>
    public static IList<AssemblyReference> GetReferencesForImplementation(object target) => GetOrCreate<AssemblyReference>(target, References);

    public static void SetReferencesForImplementation(object target, IList<AssemblyReference> references) => AttachedProperties.Set(target, References, references);

    /// <summary>The namespaces of the nearest enclosing activity (itself included) that has any.</summary>
    public static IList<string> GetNamespacesInScope(Activity activity) => InScope<string>(activity, Namespaces);

    /// <summary>The references of the nearest enclosing activity (itself included) that has any.</summary>
    public static IList<AssemblyReference> GetReferencesInScope(Activity activity) => InScope<AssemblyReference>(activity, References);

    private static IList<T> GetOrCreate<T>(object target, string name)
    {
        if (AttachedProperties.TryGet(target, name, out var value) && value is IList<T> list)
            return list;
        list = new Collection<T>();
        AttachedProperties.Set(target, name, list);
        return list;
    }

    private static IList<T> InScope<T>(Activity activity, string name)
    {
        for (var current = activity; current != null; current = current.Parent)
            if (AttachedProperties.TryGet(current, name, out var value) && value is IList<T> { Count: > 0 } list)
                return list;
        return new List<T>();
    }
}

public interface ITextExpression
{
    string ExpressionText { get; }
    string Language { get; }
}

[ContentProperty("Value")]
public sealed class Literal<T> : Activity<T>
{
    public Literal() { }
    public Literal(T value) => Value = value;

    public T Value { get; set; }

    public override string ToString() =>
        Value == null ? "null" : TypeDescriptor.GetConverter(typeof(T)).ConvertToInvariantString(Value);
}

[TypeConverter(typeof(AssemblyReferenceConverter))]
public class AssemblyReference
{
    public Assembly Assembly { get; set; }
    public AssemblyName AssemblyName { get; set; }

    public static implicit operator AssemblyReference(AssemblyName assemblyName) => new() { AssemblyName = assemblyName };
}

/// <summary>Reads an AssemblyReference from its assembly name, as XAML writes it.</summary>
public sealed class AssemblyReferenceConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
        (AssemblyReference)new AssemblyName((string)value);
}

// Stand-in for the XAML services' type system: maps XAML namespaces and type names (with generic arguments,
// e.g. "InArgument(scg:List(x:String))") to CLR types, and finds the assemblies that clr-namespace mappings name.
using System.Collections.Concurrent;
using System.Reflection;
using System.Windows.Markup;
using System.Xaml;
using System.Xml;
using System.Xml.Linq;

namespace System.Activities.XamlIntegration;

/// <summary>
/// Resolves XAML type names to CLR types by itself, using a fixed namespace table, clr-namespace
/// mappings and XmlnsDefinition attributes, and caches each type it finds; the XamlSchemaContext of
/// this stub plays no part in it.
/// </summary>
internal static class XamlTypeResolver
{
    public const string XamlLanguage = "http://schemas.microsoft.com/winfx/2006/xaml";
    private const string ActivitiesNamespace = "http://schemas.microsoft.com/netfx/2009/xaml/activities";
    private const string Presentation2009 = "http://schemas.microsoft.com/netfx/2009/xaml/activities/presentation";
    private const string Presentation2010 = "http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation";

    private static readonly Dictionary<string, string[]> KnownNamespaces = new()
    {
        [ActivitiesNamespace] = new[]
        {
            "System.Activities", "System.Activities.Statements", "System.Activities.Expressions", "System.Activities.Validation",
            "System.Activities.XamlIntegration", "Microsoft.VisualBasic.Activities"
        },
        [Presentation2009] = new[] { "System.Activities.Presentation" },
        [Presentation2010] = new[] { "System.Activities.Presentation" },
    };

    /// <summary>
    /// Only these fifteen types resolve under the x: namespace, keyed by CLR name such as "Int32";
    /// System.Xaml's XamlLanguage also defines markup-extension types such as x:Null and x:Array,
    /// which give null here.
    /// </summary>
    private static readonly Dictionary<string, Type> LanguageTypes = new[]
    {
        typeof(string), typeof(object), typeof(bool), typeof(byte), typeof(short), typeof(int), typeof(long), typeof(float),
        typeof(double), typeof(decimal), typeof(char), typeof(TimeSpan), typeof(DateTime), typeof(Uri), typeof(Type)
    }.ToDictionary(t => t.Name);

    private static readonly ConcurrentDictionary<string, Type> Found = new();

    /// <summary>The type an element or type name names, or null when none is found.</summary>
    public static Type Resolve(XNamespace xmlNamespace, string name, Type[] typeArguments)
    {
        var ns = xmlNamespace.NamespaceName;
        var key = $"{ns}|{name}|{string.Join(",", typeArguments.Select(t => t.AssemblyQualifiedName))}";
        if (Found.TryGetValue(key, out var known))
            return known;
        var type = ns == XamlLanguage ? LanguageTypes.GetValueOrDefault(name) : FindClrType(ns, typeArguments.Length == 0 ? name : name + "`" + typeArguments.Length);
        if (type != null && typeArguments.Length > 0)
            type = type.MakeGenericType(typeArguments);
        return type == null ? null : Found.GetOrAdd(key, type);
    }

    /// <summary>Reads a XAML type name such as "x:Int32", "InArgument(x:String)" or "scg:Dictionary(x:String, x:Object)[]";
    /// prefixes are looked up on the element.</summary>
    public static Type ParseTypeName(string text, XElement context)
    {
        var position = 0;
        var type = ParseType(text, ref position, context);
        if (position != text.Length)
            throw Error($"Invalid type name '{text}'.", context);
        return type;
    }

    /// <summary>Reads a comma-separated list of XAML type names (x:TypeArguments).</summary>
    public static Type[] ParseTypeList(string text, XElement context)
    {
        var types = new List<Type>();
        var position = 0;
        while (true)
        {
            types.Add(ParseType(text, ref position, context));
            if (position == text.Length)
                return types.ToArray();
            if (text[position++] != ',')
                throw Error($"Invalid type list '{text}'.", context);
        }
    }

    /// <summary>A load error naming the line and position of the element it is about.</summary>
    public static XamlObjectWriterException Error(string message, XObject at) =>
        new(at is IXmlLineInfo { LineNumber: > 0 } line ? $"{message} Line number '{line.LineNumber}' and line position '{line.LinePosition}'." : message);

    private static Type ParseType(string text, ref int position, XElement context)
    {
        while (position < text.Length && char.IsWhiteSpace(text[position]))
            position++;
        var start = position;
        while (position < text.Length && text[position] is not ('(' or ')' or ',' or '['))
            position++;
        var qualifiedName = text.Substring(start, position - start).Trim();
        var typeArguments = new List<Type>();
        if (position < text.Length && text[position] == '(')
        {
            do
            {
                position++;
                typeArguments.Add(ParseType(text, ref position, context));
            } while (position < text.Length && text[position] == ',');
            if (position >= text.Length || text[position++] != ')')
                throw Error($"Invalid type name '{text}'.", context);
        }

        var colon = qualifiedName.IndexOf(':');
        var xmlNamespace = colon < 0 ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(qualifiedName.Substring(0, colon));
        var name = qualifiedName.Substring(colon + 1);
        var type = (xmlNamespace == null ? null : Resolve(xmlNamespace, name, typeArguments.ToArray()))
                   ?? throw Error($"Cannot resolve type '{qualifiedName}'.", context);
        for (; position + 1 < text.Length && text[position] == '[' && text[position + 1] == ']'; position += 2)
            type = type.MakeArrayType();
        while (position < text.Length && char.IsWhiteSpace(text[position]))
            position++;
        return type;
    }

    private static Type FindClrType(string xmlNamespace, string clrName)
    {
        // The activities and presentation namespaces are looked up only in the assembly that holds
        // Activity, under the fixed CLR namespaces above; System.Xaml instead maps an XML
        // namespace through the XmlnsDefinition attributes of the assemblies it knows.
        if (KnownNamespaces.TryGetValue(xmlNamespace, out var clrNamespaces))
            return clrNamespaces.Select(ns => typeof(Activity).Assembly.GetType(ns + "." + clrName)).FirstOrDefault(t => t != null);

        if (xmlNamespace.StartsWith("clr-namespace:", StringComparison.Ordinal))
        {
            var parts = xmlNamespace.Substring("clr-namespace:".Length).Split(';', 2);
            var fullName = parts[0].Length == 0 ? clrName : parts[0] + "." + clrName;
            var assemblyName = parts.Length > 1 && parts[1].StartsWith("assembly=", StringComparison.Ordinal) ? parts[1].Substring("assembly=".Length) : null;
            return (assemblyName == null ? null : LoadAssembly(assemblyName)?.GetType(fullName)) ?? FindInLoadedAssemblies(fullName);
        }

        // Any other XML namespace is mapped by the XmlnsDefinition attributes of the loaded assemblies.
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
        foreach (var definition in assembly.GetCustomAttributes<XmlnsDefinitionAttribute>().Where(d => d.XmlNamespace == xmlNamespace))
            if (assembly.GetType(definition.ClrNamespace + "." + clrName) is { } type)
                return type;
        return null;
    }

    private static Type FindInLoadedAssemblies(string fullName) =>
        Type.GetType(fullName) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);

    /// <summary>An assembly named by a clr-namespace mapping: already loaded, loadable by name, or a file in the app's folder.</summary>
    private static Assembly LoadAssembly(string name)
    {
        var assemblyName = new AssemblyName(name);
        var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName.Name);
        if (loaded != null)
            return loaded;
        try
        {
            return Assembly.Load(assemblyName);
        }
        catch (Exception e) when (e is FileNotFoundException or FileLoadException or BadImageFormatException)
        {
            var path = Path.Combine(AppContext.BaseDirectory, assemblyName.Name + ".dll");
            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }
    }
}

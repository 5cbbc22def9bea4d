// Stand-in for the workflow runtime's XAML reading: turns workflow XAML into activity objects (object elements,
// attributes, property elements, content properties, collections and dictionaries, x: directives, attached properties,
// mc:Ignorable namespaces and "[expr]" argument values).
using System.Activities.Expressions;
using System.Collections;
using System.Reflection;
using System.Windows.Markup;
using System.Xml.Linq;
using Microsoft.CSharp.Activities;
using Microsoft.VisualBasic.Activities;
using static System.Activities.XamlIntegration.XamlTypeResolver;

namespace System.Activities.XamlIntegration;

internal sealed class XamlActivityReader
{
    private static readonly XNamespace X = XamlLanguage;
    private static readonly XNamespace Mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";
    private const string EditorAttribute = "ExpressionActivityEditor.ExpressionActivityEditor";

    private readonly HashSet<XNamespace> _ignorable = new();
    private bool _csharp;

    public Activity Load(Stream stream)
    {
        var root = XDocument.Load(stream, LoadOptions.SetLineInfo).Root;
        foreach (var prefix in ((string)root.Attribute(Mc + "Ignorable") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
            if (root.GetNamespaceOfPrefix(prefix) is { } ignorable)
                _ignorable.Add(ignorable);
        // "[expr]" values are C# when the workflow says its expressions are C#, else Visual Basic.
        _csharp = root.Attributes().Any(a => a.Name.LocalName == EditorAttribute && a.Value == "C#");

        var className = (string)root.Attribute(X + "Class");
        if (className == null)
            return new Builder(this, root).Build(root, null) as Activity ?? throw Error("The root element is not an activity.", root);
        return LoadDynamicActivity(root, className);
    }

    /// <summary>An x:Class root: arguments and properties from x:Members with defaults from the root's attributes; the
    /// single object element inside becomes the Implementation, built anew at each call.</summary>
    private DynamicActivity LoadDynamicActivity(XElement root, string className)
    {
        var activity = new DynamicActivity { Name = className };
        foreach (var property in root.Elements(X + "Members").Elements(X + "Property"))
            activity.Properties.Add(new DynamicActivityProperty
            {
                Name = (string)property.Attribute("Name"),
                Type = ParseTypeName((string)property.Attribute("Type"), property)
            });

        var builder = new Builder(this, null);
        var shortName = className.Substring(className.LastIndexOf('.') + 1);
        foreach (var attribute in root.Attributes())
        {
            var dot = attribute.Name.LocalName.IndexOf('.');
            if (attribute.Name.NamespaceName.StartsWith("clr-namespace:", StringComparison.Ordinal) && dot > 0
                && attribute.Name.LocalName.Substring(0, dot) == shortName
                && activity.Properties.Contains(attribute.Name.LocalName.Substring(dot + 1)))
            {
                var property = activity.Properties[attribute.Name.LocalName.Substring(dot + 1)];
                property.Value = ConvertText(property.Type, attribute.Value, root);
            }
            else
                builder.ApplyAttribute(activity, attribute, root);
        }

        XElement body = null;
        foreach (var child in root.Elements().Where(e => e.Name != X + "Members"))
        {
            if (child.Name.LocalName.Contains('.'))
                builder.ApplyPropertyElement(activity, child, activity);
            else if (!IsSkipped(child))
                body = body == null ? child : throw Error("A workflow has one root activity.", child);
        }

        if (body != null)
            activity.Implementation = () => (Activity)new Builder(this, body).Build(body, activity);
        return activity;
    }

    /// <summary>An element of an mc:Ignorable namespace whose type isn't known is left out.</summary>
    private bool IsSkipped(XElement element) => _ignorable.Contains(element.Name.Namespace) && TryElementType(element) == null;

    private static Type TryElementType(XElement element)
    {
        var typeArguments = (string)element.Attribute(X + "TypeArguments");
        return Resolve(element.Name.Namespace, element.Name.LocalName, typeArguments == null ? Type.EmptyTypes : ParseTypeList(typeArguments, element));
    }

    private static Type ElementType(XElement element) =>
        TryElementType(element) ?? throw Error($"Cannot create unknown type '{element.Name}'.", element);

    /// <summary>Text as a value of the given type: "[expr]" or a literal for arguments and expressions, else the type's converter.</summary>
    private object ConvertText(Type type, string text, XElement at)
    {
        if (type == typeof(string) || type == typeof(object))
            return text;
        if (typeof(Argument).IsAssignableFrom(type))
        {
            var valueType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
            var argumentType = typeof(InArgument).IsAssignableFrom(type) ? typeof(InArgument<>)
                : typeof(OutArgument).IsAssignableFrom(type) ? typeof(OutArgument<>) : typeof(InOutArgument<>);
            var argument = (Argument)Activator.CreateInstance(argumentType.MakeGenericType(valueType));
            argument.Expression = Expression(valueType, text, argumentType != typeof(InArgument<>), at);
            return argument;
        }

        if (typeof(ActivityWithResult).IsAssignableFrom(type))
        {
            var resultType = type;
            while (resultType != null && !(resultType.IsGenericType && resultType.GetGenericTypeDefinition() == typeof(Activity<>)))
                resultType = resultType.BaseType;
            return Expression(resultType?.GetGenericArguments()[0] ?? typeof(object), text, false, at);
        }

        if (Nullable.GetUnderlyingType(type) is { } underlying)
            return ConvertText(underlying, text, at);
        if (type == typeof(Type))
            return ParseTypeName(text, at);
        try
        {
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            // Only the target type's converter is consulted; System.Xaml also honors a
            // TypeConverter attribute placed on the property itself, which is not looked at here.
            var converter = System.ComponentModel.TypeDescriptor.GetConverter(type);
            if (converter.CanConvertFrom(typeof(string)))
                return converter.ConvertFromInvariantString(text);
        }
        catch (Exception e) when (e is FormatException or ArgumentException or NotSupportedException)
        {
            throw Error($"Cannot convert '{text}' to {type}: {e.Message}", at);
        }

        throw Error($"Cannot convert '{text}' to {type}.", at);
    }

    /// <summary>"[expr]" becomes a value (or, for Out and InOut, a reference) expression in the workflow's language;
    /// other text a literal.</summary>
    private ActivityWithResult Expression(Type resultType, string text, bool reference, XElement at)
    {
        if (text.Length >= 2 && text[0] == '[' && text[^1] == ']')
        {
            var expressionType = _csharp
                ? reference ? typeof(CSharpReference<>) : typeof(CSharpValue<>)
                : reference ? typeof(VisualBasicReference<>) : typeof(VisualBasicValue<>);
            return (ActivityWithResult)Activator.CreateInstance(expressionType.MakeGenericType(resultType), text.Substring(1, text.Length - 2));
        }

        return (ActivityWithResult)Activator.CreateInstance(typeof(Literal<>).MakeGenericType(resultType), ConvertText(resultType, text, at));
    }

    /// <summary>Builds one object tree. Objects with x:Name are made before the tree is filled, so x:Reference finds
    /// them wherever they are declared.</summary>
    private sealed class Builder
    {
        private readonly XamlActivityReader _reader;
        private readonly Dictionary<string, object> _names = new();

        public Builder(XamlActivityReader reader, XElement tree)
        {
            _reader = reader;
            foreach (var named in tree?.DescendantsAndSelf().Where(e => e.Attribute(X + "Name") != null) ?? Enumerable.Empty<XElement>())
                if (!_reader.IsSkipped(named) && ElementType(named) is { IsAbstract: false } type && type != typeof(string) && !type.IsValueType)
                    _names[named.Attribute(X + "Name").Value] = Create(type, named);
        }

        public object Build(XElement element, Activity enclosing)
        {
            if (element.Name == X + "Null")
                return null;
            if (element.Name == X + "Reference")
                return Lookup(OwnText(element), element);

            var type = ElementType(element);
            var text = element.HasElements ? null : OwnText(element);
            var contentProperty = ContentProperty(type);
            if (text != null && (typeof(Argument).IsAssignableFrom(type) || contentProperty == null))
                return _reader.ConvertText(type, text, element);

            var name = (string)element.Attribute(X + "Name");
            var instance = name != null && _names.TryGetValue(name, out var named) ? named : Create(type, element);
            if (instance is Activity activity)
            {
                // Parents are linked while the XAML is read, so TextExpression's in-scope lookups
                // can walk up the tree; in the runtime an activity gets its parent only when the
                // tree's metadata is cached.
                activity.Parent ??= enclosing;
                enclosing = activity;
            }

            foreach (var attribute in element.Attributes())
                ApplyAttribute(instance, attribute, element);
            if (text != null)
                SetProperty(instance, contentProperty, new[] { (element, _reader.ConvertText(contentProperty.PropertyType, text, element)) }, element);
            else
                ApplyChildren(instance, element, contentProperty, enclosing);
            return instance;
        }

        public void ApplyAttribute(object instance, XAttribute attribute, XElement element)
        {
            var ns = attribute.Name.Namespace;
            // Every x: attribute, x:Arguments, x:FactoryMethod and x:Uid included, is passed over
            // here, so objects always come from their default constructor; System.Xaml applies
            // those directives.
            if (attribute.IsNamespaceDeclaration || ns == X || ns == Mc || ns == XNamespace.Xml)
                return;
            var member = attribute.Name.LocalName;
            var dot = member.IndexOf('.');
            if (ns == XNamespace.None || (ns == element.Name.Namespace && dot < 0))
            {
                var property = FindProperty(instance.GetType(), member) ?? throw Error($"Cannot set unknown member '{instance.GetType()}.{member}'.", attribute);
                SetProperty(instance, property, new[] { (element, AttributeValue(attribute.Value, property.PropertyType, element)) }, element);
            }
            else if (dot > 0)
                SetAttached(instance, ns, member.Substring(0, dot), member.Substring(dot + 1), element,
                    type => AttributeValue(attribute.Value, type, element));
            else if (!_reader._ignorable.Contains(ns))
                throw Error($"Cannot set unknown member '{attribute.Name}'.", attribute);
        }

        /// <summary>A property element: a member of the object (Sequence.Variables) or an attached member (TextExpression.NamespacesForImplementation).</summary>
        public void ApplyPropertyElement(object instance, XElement propertyElement, Activity enclosing)
        {
            var dot = propertyElement.Name.LocalName.IndexOf('.');
            var owner = propertyElement.Name.LocalName.Substring(0, dot);
            var member = propertyElement.Name.LocalName.Substring(dot + 1);
            var ownsMember = false;
            for (var type = instance.GetType(); type != null && !ownsMember; type = type.BaseType)
                ownsMember = Activity.StripArity(type.Name) == owner;
            if (ownsMember)
            {
                var property = FindProperty(instance.GetType(), member) ?? throw Error($"Cannot set unknown member '{instance.GetType()}.{member}'.", propertyElement);
                SetProperty(instance, property, Values(propertyElement, property.PropertyType, enclosing), propertyElement);
            }
            else
                SetAttached(instance, propertyElement.Name.Namespace, owner, member, propertyElement,
                    type => Values(propertyElement, type, enclosing).Single().Value);
        }

        private void ApplyChildren(object instance, XElement element, PropertyInfo contentProperty, Activity enclosing)
        {
            var content = new List<(XElement, object)>();
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName.Contains('.'))
                    ApplyPropertyElement(instance, child, enclosing);
                else if (child.Name != X + "Key" && !_reader.IsSkipped(child))
                    content.Add((child, Build(child, enclosing)));
            }

            if (content.Count == 0)
                return;
            if (contentProperty != null)
                SetProperty(instance, contentProperty, content, element);
            else if (instance is IList or IDictionary)
                AddItems(instance, content, element);
            else
                throw Error($"Type {instance.GetType()} takes no content.", element);
        }

        /// <summary>The objects inside a property element, or its text as a value of the property's type.</summary>
        private List<(XElement Element, object Value)> Values(XElement propertyElement, Type propertyType, Activity enclosing)
        {
            if (!propertyElement.HasElements)
                return OwnText(propertyElement) is { } text ? new() { (propertyElement, _reader.ConvertText(propertyType, text, propertyElement)) } : new();
            return propertyElement.Elements().Where(e => !_reader.IsSkipped(e)).Select(e => (e, Build(e, enclosing))).ToList();
        }

        /// <summary>One value assignable to a settable property is set; otherwise the values are added to the collection the property holds.</summary>
        private void SetProperty(object instance, PropertyInfo property, IReadOnlyList<(XElement Element, object Value)> values, XElement at)
        {
            if (values.Count == 0)
                return;
            if (values.Count == 1 && property.CanWrite && property.SetMethod.IsPublic
                && (values[0].Value == null ? !property.PropertyType.IsValueType : property.PropertyType.IsInstanceOfType(values[0].Value)))
                property.SetValue(instance, values[0].Value);
            else
                AddItems(property.GetValue(instance) ?? throw Error($"Cannot set '{property.DeclaringType}.{property.Name}' to this value.", at), values, at);
        }

        private void AddItems(object collection, IReadOnlyList<(XElement Element, object Value)> values, XElement at)
        {
            if (collection is IDictionary dictionary)
            {
                var keyType = collection.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))?.GetGenericArguments()[0] ?? typeof(object);
                foreach (var (element, value) in values)
                {
                    // An item without x:Key throws here; System.Xaml can also take the key from
                    // the member named by the value type's DictionaryKeyProperty attribute.
                    var key = (string)element.Attribute(X + "Key") ?? (string)element.Element(X + "Key") ?? throw Error("A dictionary item needs an x:Key.", element);
                    dictionary.Add(AttributeValue(key, keyType, element), value);
                }
            }
            else if (collection is IList list)
                foreach (var (_, value) in values)
                    list.Add(value);
            else
                throw Error($"Cannot add items to {collection.GetType()}.", at);
        }

        /// <summary>An attached member: the owner type's static Set{Member}(target, value). In an mc:Ignorable namespace an
        /// unknown owner or member is left out.</summary>
        private void SetAttached(object instance, XNamespace ns, string owner, string member, XElement at, Func<Type, object> value)
        {
            var ignorable = _reader._ignorable.Contains(ns);
            var ownerType = Resolve(ns, owner, Type.EmptyTypes);
            var setter = ownerType?.GetMethod("Set" + member, BindingFlags.Public | BindingFlags.Static);
            if (setter?.GetParameters().Length == 2)
                setter.Invoke(null, new[] { instance, value(setter.GetParameters()[1].ParameterType) });
            else if (!ignorable)
                throw Error(ownerType == null ? $"Cannot create unknown type '{{{ns}}}{owner}'." : $"Cannot set unknown member '{ownerType}.{member}'.", at);
        }

        /// <summary>Attribute text: {x:Null}, {x:Reference name}, {x:Type name}, "{}" escaping, or text converted to the type.</summary>
        private object AttributeValue(string text, Type type, XElement element)
        {
            if (text.StartsWith("{}", StringComparison.Ordinal))
                return _reader.ConvertText(type, text.Substring(2), element);
            if (!text.StartsWith('{') || !text.EndsWith('}'))
                return _reader.ConvertText(type, text, element);
            var parts = text.Substring(1, text.Length - 2).Trim().Split(' ', 2, StringSplitOptions.TrimEntries);
            var argument = parts.Length > 1 ? parts[1].Replace("Name=", "").Replace("TypeName=", "") : null;
            // Only these three markup extensions are known; any other, such as {x:Static} or a
            // custom MarkupExtension, throws here, whereas System.Xaml creates it and calls its
            // ProvideValue.
            return parts[0] switch
            {
                "x:Null" => null,
                "x:Reference" => Lookup(argument, element),
                "x:Type" => ParseTypeName(argument, element),
                _ => throw Error($"Unknown markup extension '{text}'.", element)
            };
        }

        private object Lookup(string name, XElement at) =>
            name != null && _names.TryGetValue(name, out var value) ? value : throw Error($"Cannot resolve the reference '{name}'.", at);

        private static object Create(Type type, XElement at)
        {
            if (type == typeof(string))
                return "";
            if (type.IsAbstract || type.IsInterface)
                throw Error($"Cannot create abstract type '{type}'.", at);
            try
            {
                return Activator.CreateInstance(type);
            }
            catch (MissingMethodException)
            {
                throw Error($"Type '{type}' has no default constructor.", at);
            }
        }

        private static string OwnText(XElement element)
        {
            // Text is always trimmed at both ends and inner whitespace kept as it is;
            // xml:space="preserve" is not honored, unlike System.Xaml, which keeps whitespace
            // under it and otherwise collapses runs of whitespace.
            var text = string.Concat(element.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            return text.Length == 0 ? null : text;
        }

        private static PropertyInfo ContentProperty(Type type) =>
            type.GetCustomAttribute<ContentPropertyAttribute>(true) is { Name: { } name } ? FindProperty(type, name) : null;

        /// <summary>The most derived public property of the name (a hiding property such as Variable&lt;T&gt;.Default wins).</summary>
        private static PropertyInfo FindProperty(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
                if (type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) is { } property)
                    return property;
            return null;
        }
    }
}

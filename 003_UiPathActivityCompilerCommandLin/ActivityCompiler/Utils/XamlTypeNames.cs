using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace UiPath.ActivityCompiler.Utils
{
    /// <summary>
    /// Turns XAML type names, as workflows write them in x:Members (<c>x:String</c>, <c>scg:List(x:String)</c>,
    /// <c>s:String[]</c>, <c>InArgument(x:Int32)</c>), into C# type names, resolving prefixes against the XML.
    /// </summary>
    public static class XamlTypeNames
    {
        public const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private const string ActivitiesNamespace = "http://schemas.microsoft.com/netfx/2009/xaml/activities";
        private const string ClrNamespacePrefix = "clr-namespace:";
        private static readonly string[] ArgumentKinds = { "InArgument", "OutArgument", "InOutArgument" };

        /// <summary>
        /// Splits an argument type such as <c>InArgument(x:String)</c> into its direction ("In", "Out", "InOut") and
        /// its value type; a type that is not an argument has no direction and is its own value type.
        /// </summary>
        public static (string Direction, string ValueType) ReadArgumentType(string xamlTypeName)
        {
            var name = xamlTypeName.Trim();
            var open = name.IndexOf('(');
            var kind = open > 0 ? name[..open].Split(':').Last() : null;
            return ArgumentKinds.Contains(kind) && name.EndsWith(")")
                ? (kind[..^"Argument".Length], name[(open + 1)..^1])
                : (null, name);
        }

        /// <summary>The fully qualified C# name of a XAML type name; prefixes are looked up from <paramref name="scope"/>.</summary>
        public static string ToCSharp(string xamlTypeName, XmlNode scope)
        {
            var name = xamlTypeName.Trim();
            if (name.EndsWith("[]"))
            {
                return ToCSharp(name[..^2], scope) + "[]";
            }

            var open = name.IndexOf('(');
            if (open > 0 && name.EndsWith(")"))
            {
                var arguments = SplitTopLevel(name[(open + 1)..^1]).Select(a => ToCSharp(a, scope));
                return $"{Resolve(name[..open], scope)}<{string.Join(", ", arguments)}>";
            }

            return Resolve(name, scope);
        }

        private static string Resolve(string qualifiedName, XmlNode scope)
        {
            var colon = qualifiedName.IndexOf(':');
            var prefix = colon < 0 ? string.Empty : qualifiedName[..colon];
            var localName = qualifiedName[(colon + 1)..];
            var uri = scope.GetNamespaceOfPrefix(prefix);
            if (uri == XamlNamespace)
            {
                return "global::System." + localName;
            }

            if (uri == ActivitiesNamespace)
            {
                return "global::System.Activities." + localName;
            }

            if (uri.StartsWith(ClrNamespacePrefix))
            {
                return $"global::{uri[ClrNamespacePrefix.Length..].Split(';')[0]}.{localName}";
            }

            // A type of a namespace with no CLR mapping keeps its bare name: the C# compiler reports it if unknown.
            return localName;
        }

        private static IEnumerable<string> SplitTopLevel(string list)
        {
            var depth = 0;
            var start = 0;
            for (var i = 0; i < list.Length; i++)
            {
                depth += list[i] == '(' ? 1 : list[i] == ')' ? -1 : 0;
                if (list[i] == ',' && depth == 0)
                {
                    yield return list[start..i];
                    start = i + 1;
                }
            }

            yield return list[start..];
        }
    }
}

/*
 * Builds C# source text from parsed XAML and the compilation options, without reading files
 * itself. Read turns one workflow document into a WorkflowClass, which ClassSource and
 * MetadataJson then render. AssemblyInfoSource depends only on the options, and MapperSource only
 * on the mapper entries. Paths are compared after NormalizePath. String values such as categories,
 * versions, paths and binding keys go through Literal, while names, types, usings and initializer
 * expressions are inserted as they are.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Xml;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.ActivityCompiler.Utils;
using UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings;
using UiPath.Studio.CodedWorkflow.Shared.Utils;
using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.ActivityCompiler.CompilerV2
{
    /// <summary>
    /// Writes the C# of a library: one class per workflow with its arguments as typed properties, the assembly
    /// attributes, the mapper from workflow path to type and the activities metadata.
    /// </summary>
    internal static class WorkflowSourceGenerator
    {
        public static WorkflowClass Read(IWorkflowDocument document, CompilationOptions options)
        {
            var root = document.Document.DocumentElement;
            // x:Class is read from the XAML namespace; when it is missing, the file name is used
            // and the class goes into the LibraryName namespace.
            var xClass = root.GetAttribute("Class", XamlTypeNames.XamlNamespace);
            var name = string.IsNullOrEmpty(xClass) ? Path.GetFileNameWithoutExtension(document.DocumentPath) : xClass;
            // x:Class Flows.Sub.Main gives namespace Flows.Sub and class Main; a file My.Flow.xaml
            // without x:Class gives class Flow, before GenerateValidNamespace.
            var dot = name.LastIndexOf('.');
            var workflow = new WorkflowClass
            {
                DocumentPath = NormalizePath(document.DocumentPath),
                Namespace = CodeSourceParseUtil.GenerateValidNamespace(dot < 0 || string.IsNullOrEmpty(xClass) ? options.LibraryName : name[..dot]),
                Name = CodeSourceParseUtil.GenerateValidNamespace(name[(dot + 1)..].Replace('.', '_')),
                Category = options.ActivitiesRootCategory ?? options.LibraryName,
                IsPrivate = (options.PrivateActivities ?? Enumerable.Empty<string>())
                    .Any(p => string.Equals(NormalizePath(p), NormalizePath(document.DocumentPath), StringComparison.OrdinalIgnoreCase)),
                Usings = root.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "TextExpression.NamespacesForImplementation")
                    .SelectMany(e => e.GetElementsByTagName("*").OfType<XmlElement>()).Where(e => e.FirstChild is XmlText)
                    .Select(e => e.InnerText.Trim()).Where(n => n.Length > 0).Distinct().ToList(),
            };

            // Only direct x:Members children of the root are read, and of their children only
            // elements named Property.
            var members = root.ChildNodes.OfType<XmlElement>()
                .Where(e => e.LocalName == "Members" && e.NamespaceURI == XamlTypeNames.XamlNamespace)
                .SelectMany(e => e.ChildNodes.OfType<XmlElement>())
                .Where(e => e.LocalName == "Property");
            foreach (var member in members)
            {
                var argumentName = member.GetAttribute("Name");
                // XamlTypeNames splits the Type attribute into direction and value type, then maps
                // the value type to a C# type name.
                var (direction, valueType) = XamlTypeNames.ReadArgumentType(member.GetAttribute("Type"));
                var type = XamlTypeNames.ToCSharp(valueType, member);
                // The default is a root attribute matched on local name ShortClass.Argument: class
                // Main with argument Count reads Main.Count, using the raw short name before
                // GenerateValidNamespace.
                var defaultValue = root.Attributes.OfType<XmlAttribute>()
                    .FirstOrDefault(a => a.LocalName == $"{name[(dot + 1)..]}.{argumentName}")?.Value;
                workflow.Arguments.Add(new WorkflowArgument(argumentName, direction, type, Initializer(defaultValue, type, options)));
            }

            return workflow;
        }

        public static string ClassSource(WorkflowClass workflow, IEnumerable<Binding> bindings)
        {
            var source = new StringBuilder()
                .AppendLine($"// Generated from {workflow.DocumentPath}")
                .AppendLine($"namespace {workflow.Namespace}")
                .AppendLine("{");
            // Usings are placed inside the namespace block.
            workflow.Usings.ForEach(u => source.AppendLine($"    using {u};"));
            source.AppendLine($"    [global::System.ComponentModel.Category({Literal(workflow.Category)})]")
                .AppendLine($"    {(workflow.IsPrivate ? "internal" : "public")} class {workflow.Name}")
                .AppendLine("    {");
            foreach (var argument in workflow.Arguments)
            {
                // Plain properties, which have no direction, get no category attribute.
                if (argument.Direction != null)
                {
                    source.AppendLine($"        [global::System.ComponentModel.Category({Literal(argument.Direction)})]");
                }

                // A String argument Name with default x becomes public global::System.String Name
                // { get; set; } = "x"; and one with no default gets no initializer.
                source.AppendLine($"        public {argument.Type} {argument.Name} {{ get; set; }}{(argument.Initializer == null ? string.Empty : $" = {argument.Initializer};")}");
            }

            var bindingList = bindings.ToList();
            // The dictionary is emitted only when there are bindings; index initializers assign,
            // so a repeated key keeps its last value instead of throwing.
            if (bindingList.Count > 0)
            {
                source.AppendLine("        public static readonly global::System.Collections.Generic.IReadOnlyDictionary<string, string> Bindings = new global::System.Collections.Generic.Dictionary<string, string>")
                    .AppendLine("        {");
                foreach (var binding in bindingList)
                {
                    source.AppendLine($"            [{Literal(binding.Key)}] = {Literal(binding.DefaultValue)},");
                }

                source.AppendLine("        };");
            }

            return source.AppendLine("    }").AppendLine("}").ToString();
        }

        public static string AssemblyInfoSource(CompilationOptions options)
        {
            var source = new StringBuilder();
            // The version attributes are written only when Version is set, while the title line is
            // always written.
            if (!string.IsNullOrEmpty(options.Version))
            {
                source.AppendLine($"[assembly: global::System.Reflection.AssemblyVersion({Literal(options.Version)})]")
                    .AppendLine($"[assembly: global::System.Reflection.AssemblyFileVersion({Literal(options.Version)})]");
            }

            return source.AppendLine($"[assembly: global::System.Reflection.AssemblyTitle({Literal(options.ProjectNameOriginal ?? options.LibraryName)})]").ToString();
        }

        /// <summary>A static ActivityMapper.GetActivityType(workflowPath) that gives the type of each entry, or null.</summary>
        public static string MapperSource(string libraryNamespace, IEnumerable<(string Path, string TypeName)> entries)
        {
            var source = new StringBuilder()
                .AppendLine($"namespace {libraryNamespace}")
                .AppendLine("{")
                .AppendLine("    public static class ActivityMapper")
                .AppendLine("    {")
                .AppendLine("        public static global::System.Type GetActivityType(string workflowPath)")
                .AppendLine("        {")
                .AppendLine("            switch (workflowPath.Replace('\\\\', '/'))")
                .AppendLine("            {");
            // The generated switch turns backslashes into slashes, so Flows\Main.xaml reaches the
            // case Flows/Main.xaml; matching stays case-sensitive, and two entries with the same
            // normalized path give duplicate case labels, which fail compilation.
            foreach (var (path, typeName) in entries)
            {
                source.AppendLine($"                case {Literal(path)}: return typeof(global::{typeName});");
            }

            return source.AppendLine("                default: return null;")
                .AppendLine("            }").AppendLine("        }").AppendLine("    }").AppendLine("}").ToString();
        }

        public static string MetadataJson(IEnumerable<WorkflowClass> workflows)
        {
            // The anonymous member names become the JSON property names as written; initializers
            // are not included.
            return JsonSerializer.Serialize(workflows.Select(w => new
            {
                Path = w.DocumentPath,
                Type = w.FullName,
                w.Category,
                w.IsPrivate,
                Arguments = w.Arguments.Select(a => new { a.Name, a.Direction, a.Type }),
            }), new JsonSerializerOptions { WriteIndented = true });
        }

        /// <summary>
        /// Only backslashes change and case is kept, so equality on normalized paths is
        /// case-sensitive unless the caller says otherwise.
        /// </summary>
        public static string NormalizePath(string path) => path.Replace('\\', '/');

        /// <summary>
        /// null becomes the keyword null; other text becomes a quoted, escaped literal, so a"b is
        /// written as "a\"b".
        /// </summary>
        private static string Literal(string value) => value == null ? "null" : SymbolDisplay.FormatLiteral(value, true);

        // A literal default becomes a constant of the argument's type; a [bracketed] expression is compiled as it
        // is when expressions are C# and compiled ahead of time, and left out otherwise.
        private static string Initializer(string value, string type, CompilationOptions options)
        {
            if (value == null)
            {
                return null;
            }

            // Any value wrapped in brackets counts as an expression, even for a String argument;
            // [a + 1] becomes a + 1 only when CompileExpressions is on and the language is C#, and
            // otherwise the property gets no initializer.
            if (value.StartsWith("[") && value.EndsWith("]"))
            {
                var isCSharp = string.Equals(options.ExpressionLanguage, "C#", StringComparison.OrdinalIgnoreCase);
                return options.CompileExpressions && isCSharp ? value[1..^1] : null;
            }

            // Other types convert at run time: type T with 5 becomes
            // (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString("5"), so a
            // value the converter rejects throws only when the initializer runs.
            return type == "global::System.String"
                ? Literal(value)
                : $"({type})global::System.ComponentModel.TypeDescriptor.GetConverter(typeof({type})).ConvertFromInvariantString({Literal(value)})";
        }
    }
}

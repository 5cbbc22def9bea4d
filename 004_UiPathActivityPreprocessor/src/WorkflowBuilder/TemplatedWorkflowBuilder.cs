using System.Linq;
using System.Xml;
using UiPath.ActivityPreprocessor.Interfaces;
using UiPath.ActivityPreprocessor.Properties;
using UiPath.WorkflowProcessor.Common.Exceptions;
using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.ActivityPreprocessor.WorkflowBuilder;

/// <summary>
/// Merges a workflow into an execution template: the template's <c>WorkflowPlaceholder</c> element is replaced by the
/// workflow's root activity; the result takes the workflow's class name and gains the workflow's arguments,
/// xmlns declarations, ignorable prefixes, imported namespaces and assembly references that the template lacks.
/// </summary>
public class TemplatedWorkflowBuilder : ITemplatedWorkflowBuilder
{
    public const string PlaceholderElementName = "WorkflowPlaceholder";

    private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
    private const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";
    private const string MarkupCompatibilityNamespace = "http://schemas.openxmlformats.org/markup-compatibility/2006";
    private const string ActivitiesNamespace = "http://schemas.microsoft.com/netfx/2009/xaml/activities";

    public XmlDocument Build(IWorkflowDocument workflow, IWorkflowDocument template)
    {
        var result = (XmlDocument)template.Document.CloneNode(true);
        var root = result.DocumentElement;
        var source = workflow.Document.DocumentElement;
        var placeholder = root.SelectSingleNode($"//*[local-name()='{PlaceholderElementName}']")
            ?? throw new UiPathLocalizedException(string.Format(Resources.TemplatedWorkflowBuilder_NoPlaceholder,
                template.DocumentPath, PlaceholderElementName));
        var templateBody = GetBody(root);

        foreach (var declaration in source.Attributes.Cast<XmlAttribute>().Where(a => a.NamespaceURI == XmlnsNamespace))
        {
            if (root.GetAttributeNode(declaration.Name) == null)
            {
                root.SetAttributeNode((XmlAttribute)result.ImportNode(declaration, true));
            }
        }

        var ignorable = source.GetAttribute("Ignorable", MarkupCompatibilityNamespace).Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        var templateIgnorable = root.GetAttribute("Ignorable", MarkupCompatibilityNamespace).Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        if (ignorable.Except(templateIgnorable).Any())
        {
            root.SetAttribute("Ignorable", MarkupCompatibilityNamespace, string.Join(" ", templateIgnorable.Union(ignorable)));
        }

        var className = source.GetAttribute("Class", XamlNamespace);
        if (!string.IsNullOrEmpty(className))
        {
            root.SetAttribute("Class", XamlNamespace, className);
        }

        MergeItems(root, source, templateBody, "Members", XamlNamespace, item => item.GetAttribute("Name"));
        MergeItems(root, source, templateBody, "TextExpression.NamespacesForImplementation", ActivitiesNamespace, item => item.InnerText);
        MergeItems(root, source, templateBody, "TextExpression.ReferencesForImplementation", ActivitiesNamespace, item => item.InnerText);

        placeholder.ParentNode.ReplaceChild(result.ImportNode(GetBody(source), true), placeholder);
        return result;
    }

    // The root's activity: its last child element that is neither a property element nor a XAML directive.
    private static XmlElement GetBody(XmlElement root)
        => root.ChildNodes.OfType<XmlElement>().LastOrDefault(e => !e.LocalName.Contains('.') && e.NamespaceURI != XamlNamespace);

    // Adds the items of the source's property element that the target's lacks (by key); a property element the
    // target lacks entirely is copied whole (x:Members first, the others before the body). x:Members holds its items directly, the others inside one collection.
    private static void MergeItems(XmlElement target, XmlElement source, XmlNode targetBody, string localName, string namespaceUri, System.Func<XmlElement, string> key)
    {
        var sourceProperty = source[localName, namespaceUri];
        if (sourceProperty == null)
        {
            return;
        }

        var targetProperty = target[localName, namespaceUri];
        if (targetProperty == null)
        {
            var copy = target.OwnerDocument.ImportNode(sourceProperty, true);
            if (namespaceUri == XamlNamespace)
            {
                target.PrependChild(copy);
            }
            else
            {
                target.InsertBefore(copy, targetBody);
            }

            return;
        }

        var isCollection = namespaceUri != XamlNamespace;
        var targetItems = isCollection ? targetProperty.FirstChild : targetProperty;
        var sourceItems = isCollection ? sourceProperty.FirstChild : sourceProperty;
        if (targetItems == null || sourceItems == null)
        {
            return;
        }

        var present = targetItems.ChildNodes.OfType<XmlElement>().Select(key).ToHashSet();
        foreach (var item in sourceItems.ChildNodes.OfType<XmlElement>().Where(i => !present.Contains(key(i))))
        {
            targetItems.AppendChild(target.OwnerDocument.ImportNode(item, true));
        }
    }
}

using System;
using System.Xml;
using UiPath.ActivityPreprocessor.Properties;
using UiPath.Studio.Workflow.Shared.ExecutionTemplates;
using UiPath.WorkflowProcessor.Common.Exceptions;
using UiPath.WorkflowProcessor.Common.Interfaces;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.Common.Preprocessing;

namespace UiPath.ActivityPreprocessor.Utils;

/// <summary>Loads the workflow and the template a merge request names; a template must use the project's expression language.</summary>
public class DocumentTemplateMergeRequestFactory
{
    private const string PresentationNamespace = "http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation";
    private const string ExpressionLanguageAttribute = "ExpressionActivityEditor.ExpressionActivityEditor";
    private const string DefaultLanguage = "VB";

    private readonly string _language;
    private readonly WorkflowDocumentPreprocessor _loader;
    private readonly LoggingScope _scope;

    public DocumentTemplateMergeRequestFactory(string language, WorkflowDocumentPreprocessor loader, LoggingScope scope)
    {
        _language = string.IsNullOrEmpty(language) ? DefaultLanguage : language;
        _loader = loader;
        _scope = scope;
    }

    public DocumentTemplateMergeRequest Create(MergeRequest request)
    {
        var workflow = _loader.Load(request.WorkflowFilePath);
        if (string.IsNullOrEmpty(request.TemplateFilePath))
        {
            _scope.Logger.WriteLine(string.Format(Resources.MergeRequest_NoTemplate, workflow.DocumentPath), Categories.Loading);
            return new DocumentTemplateMergeRequest(workflow, null);
        }

        var template = _loader.Load(request.TemplateFilePath);
        var templateLanguage = GetExpressionLanguage(template.Document);
        if (!string.Equals(templateLanguage, _language, StringComparison.OrdinalIgnoreCase))
        {
            throw new UiPathLocalizedException(string.Format(Resources.MergeRequest_TemplateLanguageMismatch,
                template.DocumentPath, templateLanguage, _language));
        }

        return new DocumentTemplateMergeRequest(workflow, template);
    }

    private static string GetExpressionLanguage(XmlDocument document)
    {
        var language = document.DocumentElement?.GetAttribute(ExpressionLanguageAttribute, PresentationNamespace);
        return string.IsNullOrEmpty(language) ? DefaultLanguage : language;
    }
}

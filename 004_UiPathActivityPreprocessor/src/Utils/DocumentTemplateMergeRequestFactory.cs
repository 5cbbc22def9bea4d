/*
 * Turns a MergeRequest into a DocumentTemplateMergeRequest by loading its workflow and, if one is
 * named, its template with the same loader.
 */
using UiPath.ActivityPreprocessor.Properties;
using UiPath.Studio.Workflow.Shared.ExecutionTemplates;
using UiPath.WorkflowProcessor.Common.Interfaces;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.Common.Preprocessing;

namespace UiPath.ActivityPreprocessor.Utils;

/// <summary>Loads the workflow and the template a merge request names.</summary>
public class DocumentTemplateMergeRequestFactory
{
    private readonly WorkflowDocumentPreprocessor _loader;
    private readonly LoggingScope _scope;

    public DocumentTemplateMergeRequestFactory(string language, WorkflowDocumentPreprocessor loader, LoggingScope scope)
    {
        _loader = loader;
        _scope = scope;
    }

    public DocumentTemplateMergeRequest Create(MergeRequest request)
    {
        // The workflow is loaded first, so it loads even when there is no template, and its
        // DocumentPath is the path the log line names.
        var workflow = _loader.Load(request.WorkflowFilePath);
        // A null or empty template path is not an error: it is logged, and the request gets a null
        // Template.
        if (string.IsNullOrEmpty(request.TemplateFilePath))
        {
            _scope.Logger.WriteLine(string.Format(Resources.MergeRequest_NoTemplate, workflow.DocumentPath), Categories.Loading);
            return new DocumentTemplateMergeRequest(workflow, null);
        }

        return new DocumentTemplateMergeRequest(workflow, _loader.Load(request.TemplateFilePath));
    }
}

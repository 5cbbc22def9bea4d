using System.Collections.Generic;
using System.IO;
using UiPath.ActivityPreprocessor.Interfaces;
using UiPath.ActivityPreprocessor.Properties;
using UiPath.ActivityPreprocessor.Utils;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.Common.Services.Interfaces;

namespace UiPath.ActivityPreprocessor.WorkflowBuilder;

/// <summary>
/// Writes each workflow merged into its execution template to the same relative path under the project's
/// <c>.templates</c> folder. A workflow with no template has nothing to merge into and is left as it is.
/// </summary>
public class ExecutionTemplateWorkflowGenerator : IExecutionTemplateWorkflowGenerator
{
    public const string TemplatedWorkflowsFolder = ".templates";

    private readonly ITemplatedWorkflowBuilder _builder;
    private readonly ITemplatedWorkflowWriter _writer;

    public ExecutionTemplateWorkflowGenerator(ITemplatedWorkflowBuilder builder, ITemplatedWorkflowWriter writer)
    {
        _builder = builder;
        _writer = writer;
    }

    public void Generate(LoggingScope scope, string projectDirectory, ICollection<DocumentTemplateMergeRequest> mergeRequests)
    {
        foreach (var request in mergeRequests)
        {
            if (request.Template == null)
            {
                continue;
            }

            var path = Path.Combine(projectDirectory, TemplatedWorkflowsFolder, request.Workflow.DocumentPath);
            _writer.Write(_builder.Build(request.Workflow, request.Template), path);
            scope.Logger.WriteLine(string.Format(Resources.FileWritten, path), Categories.Preprocessing);
        }
    }
}

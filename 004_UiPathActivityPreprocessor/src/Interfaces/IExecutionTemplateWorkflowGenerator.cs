using System.Collections.Generic;
using UiPath.ActivityPreprocessor.Utils;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityPreprocessor.Interfaces;

public interface IExecutionTemplateWorkflowGenerator
{
    /// <summary>Merges each workflow into its execution template and writes the result under the project folder.</summary>
    void Generate(LoggingScope scope, string projectDirectory, ICollection<DocumentTemplateMergeRequest> mergeRequests);
}

using System.Collections.Generic;
using UiPath.Studio.CodedWorkflow.Shared.Models;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityPreprocessor.Interfaces;

public interface ICodeGenerator
{
    /// <summary>Writes one C# source per request under the project folder, in <paramref name="namespace"/>.</summary>
    void Generate(LoggingScope scope, ICollection<CodeGenerationRequest> requests, string @namespace, string projectDirectory);
}

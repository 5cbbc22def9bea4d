using System.Collections.Generic;
using UiPath.Studio.CodedWorkflow.Shared.Models;
using UiPath.Studio.Workflow.Shared.ExecutionTemplates;

namespace UiPath.ActivityPreprocessor.Options;

/// <summary>The preprocessor's options file: a JSON object whose keys are these property names.</summary>
public class PreprocessorOptions
{
    public string ProjectDirectory { get; set; }

    /// <summary>The project's name; the generated code's namespace is made from it.</summary>
    public string ProjectName { get; set; }

    public string TargetFramework { get; set; }

    public string UICultureCode { get; set; }

    /// <summary>Full paths of the assemblies the project depends on.</summary>
    public string[] Dependencies { get; set; }

    /// <summary>The language the project's expressions are written in: VB or C#.</summary>
    public string Language { get; set; }

    public List<MergeRequest> MergeRequests { get; set; } = new List<MergeRequest>();

    public List<CodeGenerationRequest> CodeGenerationRequests { get; set; } = new List<CodeGenerationRequest>();
}

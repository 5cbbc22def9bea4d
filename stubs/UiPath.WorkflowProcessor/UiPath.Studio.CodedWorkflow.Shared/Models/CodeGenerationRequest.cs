// Stand-in for the coded-workflow shared library (UiPath.Studio.CodedWorkflow.Shared.Models).
namespace UiPath.Studio.CodedWorkflow.Shared.Models;

/// <summary>Asks for the C# type that lets coded workflows call a workflow of the project.</summary>
public class CodeGenerationRequest
{
    /// <summary>The workflow, relative to the project folder.</summary>
    public string FilePath { get; set; }

    /// <summary>The name of the generated class; by default made from the workflow's file name.</summary>
    public string ClassName { get; set; }
}

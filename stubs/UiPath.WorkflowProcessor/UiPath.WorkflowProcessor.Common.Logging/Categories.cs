// Stand-in for the workflow-processor logging library (UiPath.WorkflowProcessor.Common.Logging).
namespace UiPath.WorkflowProcessor.Common.Logging;

/// <summary>What a log line is about; written with each line.</summary>
public enum Categories
{
    General,
    Initialization,
    Loading,
    Preprocessing,
    Compilation,
}

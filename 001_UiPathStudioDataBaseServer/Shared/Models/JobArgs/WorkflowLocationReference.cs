namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>Declared by the workflow itself: an argument, a global variable or constant.</summary>
public sealed class WorkflowLocationReference : LocationReference
{
}

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;

/// <summary>A way the parser is adapted to the workflow runtime it runs on.</summary>
internal interface IWorkflowParserBehavior
{
}

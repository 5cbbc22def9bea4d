using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;

namespace UiPath.Studio.DataBaseServer.NetFramework.Workflow;

/// <summary>The parser behaviours of the .NET Framework workflow runtime.</summary>
internal abstract class NetFrameworkParserBehavior : IWorkflowParserBehavior
{
}

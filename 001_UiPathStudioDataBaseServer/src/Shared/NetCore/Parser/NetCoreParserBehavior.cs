using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;

namespace UiPath.Studio.DataBaseServer.Shared.NetCore.Parser;

/// <summary>The parser behaviours of the .NET (core) workflow runtime.</summary>
internal abstract class NetCoreParserBehavior : IWorkflowParserBehavior
{
}

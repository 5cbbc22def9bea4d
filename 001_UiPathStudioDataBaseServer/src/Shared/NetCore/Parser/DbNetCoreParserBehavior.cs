/*
 * Provides the root-activity lookup on top of the .NET Core parser behavior, returning whatever
 * the workflow's Implementation delegate produces.
 */
using System.Activities;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;

namespace UiPath.Studio.DataBaseServer.Shared.NetCore.Parser;

internal sealed class DbNetCoreParserBehavior : NetCoreParserBehavior, IDbWorkflowParserBehavior
{
    public Activity GetRootActivity(DynamicActivity workflow) => workflow.Implementation();
}

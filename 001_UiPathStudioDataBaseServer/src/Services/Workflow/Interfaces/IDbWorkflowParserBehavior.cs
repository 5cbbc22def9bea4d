/*
 * Adds a way for the parser behavior to get a DynamicActivity's root activity.
 */
using System.Activities;

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;

internal interface IDbWorkflowParserBehavior : IWorkflowParserBehavior
{
	Activity GetRootActivity(DynamicActivity workflow);
}

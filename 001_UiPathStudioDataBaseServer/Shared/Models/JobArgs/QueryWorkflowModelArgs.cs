/*
 * Query arguments that add nothing to the base workflow list.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class QueryWorkflowModelArgs : DataBaseParseArgs
{
}

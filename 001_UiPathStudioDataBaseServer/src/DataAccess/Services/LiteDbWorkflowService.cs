/*
 * Implements IDbWorkflowService with an empty class body.
 */
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;

namespace UiPath.Studio.DataBaseServer.DataAccess.Services;

public sealed class LiteDbWorkflowService: IDbWorkflowService
{
    
}

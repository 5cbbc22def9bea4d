/*
 * Declares no members, so any class can implement it.
 */
namespace UiPath.Studio.DataBaseServer.DataAccess.Interfaces;

public interface IDbWorkflowService
{
}

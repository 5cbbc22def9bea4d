/*
 * Contract for turning a named file into a WorkflowModel, with a token that can cancel the parse.
 */
using System.Threading;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces
{
    public interface IParser
    {
        WorkflowModel Parse(string fileName, CancellationToken cancellationToken);
    }
}

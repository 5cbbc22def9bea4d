/*
 * Contract for loading a workflow file by name into a LoadFileResult, with cancellation support.
 */
using System.Threading;

namespace UiPath.Studio.Analyzer.Workflow.Interfaces
{
    interface IFileLoader
    {
        LoadFileResult LoadFile(string fileName, CancellationToken cancellationToken);
    }
}

/*
 * Contract turning a loaded file and project summary into a ParserResult; ParserJob calls it and
 * handles OperationCanceledException.
 */
using System.Threading;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.Workflow.Interfaces
{
    interface IParser
    {
        ParserResult Parse(LoadFileResult loadFileResult, IProjectSummary project, CancellationToken cancellationToken);
    }
}

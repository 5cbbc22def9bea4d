/*
 * Adds to the activity model a try block, its catch blocks and a finally block.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class TryCatchModel : ActivityModel, ITryCatchModel
{
    public IActivityModel TryBlock { get; set; }

    public IEnumerable<ICatchBlockModel> Catches { get; set; } = [];

    public IActivityModel FinallyBlock { get; set; }
}

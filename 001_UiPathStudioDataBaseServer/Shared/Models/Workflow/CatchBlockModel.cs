/*
 * A catch block whose display name is its exception type, paired with its activity.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class CatchBlockModel : ICatchBlockModel
{
    public string DisplayName => ExceptionType;

    public string ExceptionType { get; set; }

    public IActivityModel Activity { get; set; }
}

using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A workflow element whose members hold expressions.</summary>
public interface IExpressionContainer : IWorkflowElement
{
    IEnumerable<IExpressionModel> GetExpressions();
}

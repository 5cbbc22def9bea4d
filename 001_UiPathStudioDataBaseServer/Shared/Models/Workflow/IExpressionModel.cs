using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>A member holding expressions: its defined expression and its default value.</summary>
public interface IExpressionModel : IMemberModel
{
    string DefaultValue { get; }
}

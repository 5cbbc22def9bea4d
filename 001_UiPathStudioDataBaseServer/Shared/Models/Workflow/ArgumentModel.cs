/*
 * A variable model that also carries an argument direction.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class ArgumentModel : VariableModel, IArgumentModel
{
    public ArgumentDirection Direction { get; set; }
}

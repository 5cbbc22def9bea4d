/*
 * A variable model that also records the argument's direction.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class ArgumentModel : VariableModel, IArgumentModel
    {
        public ArgumentDirection Direction { get; set; }
    }
}

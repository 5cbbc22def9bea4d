/*
 * A member model that adds the variable's default value text.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class VariableModel : MemberModel, IVariableModel
    {
        public string DefaultValue { get;  set; }
    }
}

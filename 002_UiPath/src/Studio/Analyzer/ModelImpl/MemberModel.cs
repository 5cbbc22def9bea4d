/*
 * Shared base for variables, arguments and properties, holding a display name, a type name and the
 * defined expression text.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class MemberModel : IMemberModel
    {
        public string DisplayName { get; set; }
        public string Type { get; set; }
        public string DefinedExpression { get; set; }
    }
}

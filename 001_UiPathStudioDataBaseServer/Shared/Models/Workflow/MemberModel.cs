/*
 * A member's name, display name, type, defined expression, default value and literal flag; it
 * backs both IExpressionModel and IMemberModelInternal, so it gives both the member's own name and
 * the display name shown.
 */
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class MemberModel : IExpressionModel, IMemberModelInternal
{
    public string Name { get; set; }

    public string DisplayName { get; set; }

    public string Type { get; set; }

    public string DefinedExpression { get; set; }

    public string DefaultValue { get; set; }

    public bool HasLiteralExpression { get; set; }
}

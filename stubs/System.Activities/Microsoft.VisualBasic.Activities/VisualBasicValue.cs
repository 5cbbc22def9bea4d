// Stand-in for the workflow runtime's Visual Basic expressions: VisualBasicValue<T>, VisualBasicReference<T> and the
// VisualBasic.Settings attached property. Expressions are kept as text; nothing here compiles or runs them.
using System.Activities;
using System.Activities.Expressions;
using System.Windows.Markup;
using System.Xaml;

namespace Microsoft.VisualBasic.Activities;

[ContentProperty("ExpressionText")]
public sealed class VisualBasicValue<TResult> : Activity<TResult>, ITextExpression
{
    public VisualBasicValue() { }
    public VisualBasicValue(string expressionText) => ExpressionText = expressionText;

    public string ExpressionText { get; set; }
    public string Language => "VB";
}

[ContentProperty("ExpressionText")]
public sealed class VisualBasicReference<TResult> : Activity<TResult>, ITextExpression
{
    public VisualBasicReference() { }
    public VisualBasicReference(string expressionText) => ExpressionText = expressionText;

    public string ExpressionText { get; set; }
    public string Language => "VB";
}

public static class VisualBasic
{
    private const string Settings = "VisualBasic.Settings";

    public static void SetSettings(object target, object value) => AttachedProperties.Set(target, Settings, value);
}

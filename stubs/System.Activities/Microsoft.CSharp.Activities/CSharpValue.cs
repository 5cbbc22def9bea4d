// Stand-in for the workflow runtime's C# expressions: CSharpValue<T> and CSharpReference<T>. Expressions are kept as
// text; nothing here compiles or runs them.
using System.Activities;
using System.Activities.Expressions;
using System.Windows.Markup;

namespace Microsoft.CSharp.Activities;

[ContentProperty("ExpressionText")]
public sealed class CSharpValue<TResult> : Activity<TResult>, ITextExpression
{
    public CSharpValue() { }
    public CSharpValue(string expressionText) => ExpressionText = expressionText;

    public string ExpressionText { get; set; }
    public string Language => "C#";
}

[ContentProperty("ExpressionText")]
public sealed class CSharpReference<TResult> : Activity<TResult>, ITextExpression
{
    public CSharpReference() { }
    public CSharpReference(string expressionText) => ExpressionText = expressionText;

    public string ExpressionText { get; set; }
    public string Language => "C#";
}

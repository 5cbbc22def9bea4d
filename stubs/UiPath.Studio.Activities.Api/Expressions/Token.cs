// Stand-in for the activities SDK's expression tokens (UiPath.Studio.Activities.Api.Expressions).
namespace UiPath.Studio.Activities.Api.Expressions;

/// <summary>One token of an expression: its text and what it is (a name, a literal, or the kind of other token).</summary>
public sealed class Token
{
    public const string Identifier = "IdentifierReference";
    public const string Literal = "LiteralUsage";

    public string StringRepresentation { get; set; }

    public string TokenType { get; set; }
}

/// <summary>The languages workflow expressions are written in; VB is also named VisualBasic.</summary>
public enum ExpressionLanguage
{
    VisualBasic,
    VB = VisualBasic,
    CSharp,
}

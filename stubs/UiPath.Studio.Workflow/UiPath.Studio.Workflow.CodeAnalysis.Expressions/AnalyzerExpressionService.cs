// Stand-in for the designer's expression analysis (UiPath.Studio.Workflow.CodeAnalysis.Expressions): splits a
// VB or C# expression into its tokens with Roslyn, marking names and literals.
using Microsoft.CodeAnalysis;
using UiPath.Studio.Activities.Api.Expressions;
using CS = Microsoft.CodeAnalysis.CSharp;
using VB = Microsoft.CodeAnalysis.VisualBasic;

namespace UiPath.Studio.Workflow.CodeAnalysis.Expressions;

public sealed class AnalyzerExpressionService : IExpressionService
{
    public IReadOnlyList<Token> GetIdentifierAndLiteralList(string expression, string expressionLanguage)
    {
        if (string.IsNullOrWhiteSpace(expression))
            return [];
        var csharp = expressionLanguage is nameof(ExpressionLanguage.CSharp) or "C#";
        var tokens = csharp
            ? CS.SyntaxFactory.ParseTokens(expression).Select(t => (Token: (SyntaxToken)t, Kind: CsKind(t)))
            : VB.SyntaxFactory.ParseTokens(expression).Select(t => (Token: (SyntaxToken)t, Kind: VbKind(t)));
        return tokens
            .Where(t => t.Token.Span.Length > 0)
            .Select(t => new Token { StringRepresentation = t.Token.ValueText, TokenType = t.Kind })
            .ToList();
    }

    private static string CsKind(SyntaxToken token)
    {
        var kind = CS.CSharpExtensions.Kind(token);
        if (kind == CS.SyntaxKind.IdentifierToken)
            return Token.Identifier;
        return kind is CS.SyntaxKind.StringLiteralToken or CS.SyntaxKind.NumericLiteralToken or CS.SyntaxKind.CharacterLiteralToken
            or CS.SyntaxKind.TrueKeyword or CS.SyntaxKind.FalseKeyword or CS.SyntaxKind.NullKeyword
            ? Token.Literal
            : kind.ToString();
    }

    private static string VbKind(SyntaxToken token)
    {
        var kind = VB.VisualBasicExtensions.Kind(token);
        if (kind == VB.SyntaxKind.IdentifierToken)
            return Token.Identifier;
        return kind is VB.SyntaxKind.StringLiteralToken or VB.SyntaxKind.IntegerLiteralToken or VB.SyntaxKind.DecimalLiteralToken
            or VB.SyntaxKind.FloatingLiteralToken or VB.SyntaxKind.CharacterLiteralToken or VB.SyntaxKind.DateLiteralToken
            or VB.SyntaxKind.TrueKeyword or VB.SyntaxKind.FalseKeyword or VB.SyntaxKind.NothingKeyword
            ? Token.Literal
            : kind.ToString();
    }
}

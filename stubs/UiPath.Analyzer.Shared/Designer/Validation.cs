// Stand-in for the designer's workflow validation library (UiPath.Studio.Workflow.Shared.*): the light validation of
// a loaded workflow (its expressions parse), and the project-template mapper the analyzer only registers.
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Validation;
using Microsoft.CodeAnalysis;
using System.Reflection;
using UiPath.Studio.Contracts;
using UiPath.Studio.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Workflow.Shared.Interfaces
{
    public interface IErrorSourceFactoryService
    {
        ErrorSource CreateErrorSource(ValidationError validationError, string filePath, string message = null);
        ErrorSource CreateErrorSource(Exception exception, string filePath);
    }

    public interface ITemplateFileInfoToTemplateModelMapper
    {
    }

    public sealed class TemplateFileInfoToTemplateModelMapper : ITemplateFileInfoToTemplateModelMapper
    {
    }
}

namespace UiPath.Studio.Workflow.Shared.Validation
{
    public interface ILightValidationService
    {
        IReadOnlyCollection<ErrorSource> GetErrors(Activity activity, string filePath, Func<AssemblyName, Assembly> assemblyResolver);
    }

    /// <summary>
    /// Checks that each expression of a loaded workflow parses in its language (VB or C#); an error names the activity
    /// that holds the expression by its id reference (its position id when it has none). A tree whose metadata cannot
    /// be built is one error.
    /// </summary>
    public sealed class LightValidationService : ILightValidationService
    {
        private readonly IErrorSourceFactoryService _errorSourceFactory;

        public LightValidationService(IErrorSourceFactoryService errorSourceFactory) => _errorSourceFactory = errorSourceFactory;

        public IReadOnlyCollection<ErrorSource> GetErrors(Activity activity, string filePath, Func<AssemblyName, Assembly> assemblyResolver)
        {
            var errors = new List<ErrorSource>();
            try
            {
                WorkflowInspectionServices.CacheMetadata(activity);
                foreach (var (expression, owner) in Walk(activity, activity).Where(p => p.Child is ITextExpression))
                {
                    var text = (ITextExpression)expression;
                    var syntaxError = Parse(text).GetDiagnostics().FirstOrDefault(d => d.Severity == DiagnosticSeverity.Error);
                    if (syntaxError != null)
                    {
                        var error = new ValidationError($"{owner.DisplayName}: {syntaxError.GetMessage()} in '{text.ExpressionText}'") { Id = WorkflowViewState.GetIdRef(owner) ?? owner.Id, Source = owner };
                        errors.Add(_errorSourceFactory.CreateErrorSource(error, filePath));
                    }
                }
            }
            catch (Exception exception)
            {
                errors.Add(_errorSourceFactory.CreateErrorSource(exception, filePath));
            }
            return errors;
        }

        private static SyntaxNode Parse(ITextExpression expression) => expression.Language == "C#"
            ? Microsoft.CodeAnalysis.CSharp.SyntaxFactory.ParseExpression(expression.ExpressionText ?? string.Empty)
            : Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory.ParseExpression(expression.ExpressionText ?? string.Empty);

        /// <summary>Each activity under <paramref name="parent"/> with the activity that holds it, found by the ids metadata gave them.</summary>
        private static IEnumerable<(Activity Child, Activity Parent)> Walk(Activity root, Activity parent)
        {
            for (var position = 1; TryResolve(root, $"{parent.Id}.{position}") is { } child; position++)
            {
                yield return (child, parent);
                foreach (var descendant in Walk(root, child))
                    yield return descendant;
            }
        }

        private static Activity TryResolve(Activity root, string id)
        {
            try
            {
                return WorkflowInspectionServices.Resolve(root, id);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}

/*
 * Turns workflow validation errors and exceptions into ErrorSource entries tied to a file. A
 * validation error keeps its own message unless one is passed, is marked Warning or Error
 * according to IsWarning, and carries its id with the source activity's display name, or an empty
 * name when there is no source. The exception form sets only the message and the file.
 */
using System.Activities.Validation;
using UiPath.Shared.Workflow;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces.Errors;
using UiPath.Studio.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Analyzer.LightValidation;

public sealed class ErrorSourceFactoryService : IErrorSourceFactoryService
{
    public ErrorSource CreateErrorSource(ValidationError validationError, string filePath, string message = null) => new(message ?? validationError.Message)
    {
        File = filePath,
        Severity = validationError.IsWarning ? global::System.Diagnostics.TraceLevel.Warning : global::System.Diagnostics.TraceLevel.Error,
        ErrorDetails = new GenericErrorDetails(new CompositeActivityId(validationError.Id, validationError.Source?.DisplayName ?? string.Empty), filePath),
        ErrorOrigin = ErrorOrigin.Validation
    };

    public ErrorSource CreateErrorSource(Exception exception, string filePath) => new(exception.Message)
    {
        File = filePath
    };
}

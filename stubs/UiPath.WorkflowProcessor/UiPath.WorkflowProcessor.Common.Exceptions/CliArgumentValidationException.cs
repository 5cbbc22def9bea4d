// Stand-in for the workflow-processor exceptions (UiPath.WorkflowProcessor.Common.Exceptions).
namespace UiPath.WorkflowProcessor.Common.Exceptions;

/// <summary>A command-line argument failed validation; the message says which and why.</summary>
public class CliArgumentValidationException : UiPathLocalizedException
{
    public CliArgumentValidationException(string message)
        : base(message)
    {
    }
}

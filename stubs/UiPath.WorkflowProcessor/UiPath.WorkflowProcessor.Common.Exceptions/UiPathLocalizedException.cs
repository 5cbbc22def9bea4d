// Stand-in for the workflow-processor exceptions (UiPath.WorkflowProcessor.Common.Exceptions).
namespace UiPath.WorkflowProcessor.Common.Exceptions;

/// <summary>A failure whose message is already in the user's language.</summary>
public class UiPathLocalizedException : UiPathWorkflowProcessorException
{
    public UiPathLocalizedException(string message, Exception innerException = null)
        : base(message, innerException)
    {
    }
}

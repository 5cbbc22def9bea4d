// Stand-in for the workflow-processor exceptions (UiPath.WorkflowProcessor.Common.Exceptions).
namespace UiPath.WorkflowProcessor.Common.Exceptions;

/// <summary>An expected failure of a run: the programs log its message only.</summary>
public class UiPathWorkflowProcessorException : Exception
{
    public UiPathWorkflowProcessorException(string message, Exception innerException = null)
        : base(message, innerException)
    {
    }
}

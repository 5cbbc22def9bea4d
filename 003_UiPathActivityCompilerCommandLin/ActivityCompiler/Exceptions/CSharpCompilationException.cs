using UiPath.WorkflowProcessor.Common.Exceptions;

namespace UiPath.ActivityCompiler.Exceptions
{
    /// <summary>The C# compiler reported errors; the message lists them.</summary>
    public class CSharpCompilationException : UiPathWorkflowProcessorException
    {
        public CSharpCompilationException(string message)
            : base(message)
        {
        }
    }
}

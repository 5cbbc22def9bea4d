namespace UiPath.ActivityCompiler.Exceptions
{
    /// <summary>The C# compiler reported a name that does not exist in its context (CS0103).</summary>
    public class NameDoesNotExistCSharpCompilationException : CSharpCompilationException
    {
        public NameDoesNotExistCSharpCompilationException(string message)
            : base(message)
        {
        }
    }
}

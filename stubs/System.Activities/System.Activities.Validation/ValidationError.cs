// Stand-in for the workflow runtime's validation error (System.Activities.Validation.ValidationError).
namespace System.Activities.Validation;

public class ValidationError
{
    public ValidationError(string message) : this(message, false) { }

    public ValidationError(string message, bool isWarning)
    {
        Message = message;
        IsWarning = isWarning;
    }

    public string Message { get; }
    public bool IsWarning { get; }

    /// <summary>The activity the error is about, and its id.</summary>
    public Activity Source { get; set; }
    public string Id { get; set; }
}

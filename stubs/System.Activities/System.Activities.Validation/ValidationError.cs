// Stand-in for the workflow runtime's validation error (System.Activities.Validation.ValidationError).
namespace System.Activities.Validation;

public class ValidationError
{
    public ValidationError(string message) : this(message, false) { }

    public ValidationError(string message, bool isWarning) : this(message, isWarning, null) { }

    public ValidationError(string message, bool isWarning, string propertyName)
    {
        Message = message;
        IsWarning = isWarning;
        PropertyName = propertyName;
    }

    public string Message { get; }
    public bool IsWarning { get; }
    public string PropertyName { get; }

    /// <summary>The activity the error is about, and its id.</summary>
    public Activity Source { get; set; }
    public string Id { get; set; }
}

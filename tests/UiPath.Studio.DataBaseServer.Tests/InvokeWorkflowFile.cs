using System.Activities;

namespace UiPath.Core.Activities;

// Test fixture: the activity that invokes another workflow file, which the parser's walker recognizes by name.
public sealed class InvokeWorkflowFile : Activity
{
    public InArgument<string> WorkflowFileName { get; set; }
}

// Stand-in for the activities of an activity package (UiPath.Core.Activities) that the database server indexes. The
// server only loads and reads them; none runs.
using System.Activities;

namespace UiPath.Core.Activities;

/// <summary>Runs another workflow of the project, named by its file.</summary>
public sealed class InvokeWorkflowFile : Activity
{
    public InArgument<string> WorkflowFileName { get; set; }
}

/// <summary>Clicks an object (a UI element, a screen) taken from the object browser.</summary>
public sealed class ClickObject : Activity
{
    public string ObjectReference { get; set; }

    public string ObjectBrowserContent { get; set; } = "Element,Screen";
}

/// <summary>Waits until a sync object is signalled.</summary>
public sealed class WaitSyncObject : Activity
{
    public string SyncObject { get; set; }
}

/// <summary>Adds an item to a queue: bound to the queue resource by the project's package bindings.</summary>
public sealed class AddQueueItem : Activity
{
    public InArgument<string> QueueName { get; set; }
}

/// <summary>Starts the workflow at a set time (a local trigger).</summary>
public sealed class TimeTrigger : Activity
{
    public string TriggerId { get; set; }
}

/// <summary>Holds the triggers that start the workflow.</summary>
public sealed class TriggerScope : Activity
{
}

/// <summary>Starts the workflow when a queue item arrives (an integration trigger).</summary>
public sealed class QueueItemTrigger : Activity
{
    public InArgument<string> QueueName { get; set; }
}

/// <summary>An image kept in the project's storage bucket; a variable of this type names its file.</summary>
public sealed class ScreenPlayImage
{
}

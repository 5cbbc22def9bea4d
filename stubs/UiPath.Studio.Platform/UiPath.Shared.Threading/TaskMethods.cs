// Stand-in for the platform's shared helpers (UiPath.Shared.Threading).
namespace UiPath.Shared.Threading;

public static class TaskMethods
{
    /// <summary>Waits for the task and gives its result, throwing its own exception rather than an aggregate.</summary>
    public static T GetResult<T>(this Task<T> task) => task.GetAwaiter().GetResult();
}

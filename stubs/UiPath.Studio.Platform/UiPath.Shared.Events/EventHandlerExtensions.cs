// Stand-in for the platform's shared helpers (UiPath.Shared.Events).
namespace UiPath.Shared.Events;

public static class EventHandlerExtensions
{
    /// <summary>Raises the event; a handler's exception is traced and does not reach the raiser.</summary>
    public static void SafeInvoke<T>(this EventHandler<T> handler, object sender, T args)
    {
        foreach (EventHandler<T> single in handler.GetInvocationList())
        {
            try
            {
                single(sender, args);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }
    }
}

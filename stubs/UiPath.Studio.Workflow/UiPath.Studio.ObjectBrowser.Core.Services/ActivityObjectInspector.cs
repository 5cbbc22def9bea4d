// Stand-in for the object browser's activity inspector (UiPath.Studio.ObjectBrowser.Core.Services): which
// activities take objects (UI elements, screens) from the object browser. An activity package marks them by
// members: a string property ObjectReference (the object's id, once set) with an optional ObjectBrowserContent
// (the content types it takes, comma-separated names), and a property SyncObject for activities that wait on a
// sync object.
using UiPath.Studio.ObjectBrowser.Core.Enums;
using UiPath.Studio.ObjectBrowser.Core.Interfaces;

namespace UiPath.Studio.ObjectBrowser.Core.Services;

public sealed class ActivityObjectInspector : IActivityObjectInspector
{
    public bool HasActivitySupport() => true;

    public bool HasSyncActivitySupport() => true;

    public bool HasObjectReferencesUnsafe(System.Activities.Activity activity) => activity.GetType().GetProperty("ObjectReference") != null;

    public string[] GetObjectReferencesUnsafe(System.Activities.Activity activity)
        => Read(activity, "ObjectReference") is { Length: > 0 } id ? [id] : [];

    public IEnumerable<ObjectBrowserContentType> GetSupportedContentUnsafe(System.Activities.Activity activity)
        => (Read(activity, "ObjectBrowserContent") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(Enum.Parse<ObjectBrowserContentType>).ToList();

    public bool HasContentUnsafe(System.Activities.Activity activity) => GetObjectReferencesUnsafe(activity).Length > 0;

    public bool HasSyncObjectsUnsafe(System.Activities.Activity activity) => activity.GetType().GetProperty("SyncObject") != null;

    private static string Read(System.Activities.Activity activity, string property)
        => activity.GetType().GetProperty(property)?.GetValue(activity)?.ToString();
}

// Stand-in for the object browser's activity inspector (UiPath.Studio.ObjectBrowser.Core.Services): which
// activities take objects (UI elements, screens) from the object browser. No object browser and none of its
// activity packages are part of this process, so no activity has that support.
using UiPath.Studio.ObjectBrowser.Core.Enums;
using UiPath.Studio.ObjectBrowser.Core.Interfaces;

namespace UiPath.Studio.ObjectBrowser.Core.Services;

public sealed class ActivityObjectInspector : IActivityObjectInspector
{
    public bool HasActivitySupport() => false;

    public bool HasSyncActivitySupport() => false;

    public bool HasObjectReferencesUnsafe(System.Activities.Activity activity) => false;

    public string[] GetObjectReferencesUnsafe(System.Activities.Activity activity) => [];

    public IEnumerable<ObjectBrowserContentType> GetSupportedContentUnsafe(System.Activities.Activity activity) => [];

    public bool HasContentUnsafe(System.Activities.Activity activity) => false;

    public bool HasSyncObjectsUnsafe(System.Activities.Activity activity) => false;
}

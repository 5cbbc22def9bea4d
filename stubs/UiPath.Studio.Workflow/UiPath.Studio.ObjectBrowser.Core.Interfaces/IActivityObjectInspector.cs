// Stand-in for the object browser's contracts (UiPath.Studio.ObjectBrowser.Core.Interfaces): which activities take
// objects (UI elements, screens) from the object browser.
using UiPath.Studio.ObjectBrowser.Core.Enums;

namespace UiPath.Studio.ObjectBrowser.Core.Interfaces;

public interface IActivityObjectInspector
{
    bool HasActivitySupport();

    bool HasSyncActivitySupport();

    bool HasObjectReferencesUnsafe(System.Activities.Activity activity);

    string[] GetObjectReferencesUnsafe(System.Activities.Activity activity);

    IEnumerable<ObjectBrowserContentType> GetSupportedContentUnsafe(System.Activities.Activity activity);

    bool HasContentUnsafe(System.Activities.Activity activity);

    bool HasSyncObjectsUnsafe(System.Activities.Activity activity);
}

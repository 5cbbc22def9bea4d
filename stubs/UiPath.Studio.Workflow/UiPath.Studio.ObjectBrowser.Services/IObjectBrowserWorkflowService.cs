// Stand-in for the object browser's workflow service (UiPath.Studio.ObjectBrowser.Services). Nothing registers
// it in this process.
using UiPath.Studio.ObjectBrowser.Core.Enums;

namespace UiPath.Studio.ObjectBrowser.Services;

public interface IObjectBrowserWorkflowService
{
    bool HasActivitySupport();

    bool HasObjectReferences(System.Activities.Activity activity);

    string[] GetObjectReferences(System.Activities.Activity activity);

    IEnumerable<ObjectBrowserContentType> GetSupportedContent(System.Activities.Activity activity);

    bool HasContent(System.Activities.Activity activity);
}

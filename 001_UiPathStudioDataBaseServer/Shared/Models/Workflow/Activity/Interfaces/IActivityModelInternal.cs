using UiPath.Studio.ObjectBrowser.Core.Enums;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;

/// <summary>What the object browser can give an activity.</summary>
public interface IActivityModelInternal
{
    IEnumerable<ObjectBrowserContentType> SupportedObjectBrowserContent { get; }

    bool HasObjectBrowserContentValue { get; }
}

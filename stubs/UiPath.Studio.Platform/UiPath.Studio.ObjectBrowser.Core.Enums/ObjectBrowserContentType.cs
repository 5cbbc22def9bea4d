// Stand-in for the object browser's contracts (UiPath.Studio.ObjectBrowser.Core.Enums).
namespace UiPath.Studio.ObjectBrowser.Core.Enums;

/// <summary>Kinds of content an activity can take from the object browser.</summary>
public enum ObjectBrowserContentType
{
    None,
    Element,
    Screen,
    Application,
}

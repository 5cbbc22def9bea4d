/*
 * Pairs an activity with an object id and the object browser content types recorded for it.
 */
using UiPath.Studio.ObjectBrowser.Core.Enums;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class ObjectReference
{
    public ActivityReference Activity { get; set; }

    public string ObjectId { get; set; }

    public ObjectBrowserContentType[] SupportedContent { get; set; }

    public bool HasSupportedContentValue { get; set; }
}

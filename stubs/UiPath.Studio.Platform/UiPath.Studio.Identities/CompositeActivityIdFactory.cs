// Stand-in for the platform's activity identities (UiPath.Studio.Identities): an activity id from its id reference.
using UiPath.Shared.Workflow;

namespace UiPath.Studio.Identities;

public static class CompositeActivityIdFactory
{
    public static CompositeActivityId FromIdRef(string idRef) => idRef == null ? null : new CompositeActivityId(idRef, string.Empty);
}

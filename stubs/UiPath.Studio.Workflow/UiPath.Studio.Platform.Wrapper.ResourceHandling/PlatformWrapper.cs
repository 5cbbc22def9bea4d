// Stand-in for the designer platform's wrapper (UiPath.Studio.Platform.Wrapper.ResourceHandling). The platform
// that generates dynamic activities is not part of this process (no activity factory helper); local and start
// triggers are the activities an activity package's metadata tags "LocalTrigger" or "StartTriggers".
using UiPath.Studio.Platform.Contracts;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Platform.Wrapper.ResourceHandling;

public sealed class PlatformWrapper : IPlatformWrapper
{
    public bool IsSupported() => true;

    public IActivityFactoryHelper ActivityFactoryHelper => null;

    public ILocalTriggersService LocalTriggersService { get; } = new TaggedTriggersService();

    private sealed class TaggedTriggersService : ILocalTriggersService
    {
        public bool IsSupported() => true;

        public bool IsLocalTrigger(Type activityType) => HasTag(activityType, "LocalTrigger");

        public bool IsStartTriggers(Type activityType) => HasTag(activityType, "StartTriggers");

        private static bool HasTag(Type type, string tag)
            => type != null && new ActivitiesMetadataReader().ParseActivityMetadata(type.Assembly)?.Activities
                .Any(a => a.FullName == type.FullName && a.Tags.Contains(tag)) == true;
    }
}

// Stand-in for the designer platform's wrapper (UiPath.Studio.Platform.Wrapper.ResourceHandling). The platform
// that generates dynamic activities and local triggers is not part of this process: the wrapper says so, and
// callers skip those features.
using UiPath.Studio.Platform.Contracts;

namespace UiPath.Studio.Platform.Wrapper.ResourceHandling;

public sealed class PlatformWrapper : IPlatformWrapper
{
    public bool IsSupported() => false;

    public IActivityFactoryHelper ActivityFactoryHelper => null;

    public ILocalTriggersService LocalTriggersService => null;
}

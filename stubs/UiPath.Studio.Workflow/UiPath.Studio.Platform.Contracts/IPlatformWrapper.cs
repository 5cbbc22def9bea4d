// Stand-in for the designer platform's wrapper contracts (UiPath.Studio.Platform.Contracts): dynamic activities
// (generated from a connector's metadata) and local triggers.
namespace UiPath.Studio.Platform.Contracts;

public interface IPlatformWrapper
{
    bool IsSupported();

    IActivityFactoryHelper ActivityFactoryHelper { get; }

    ILocalTriggersService LocalTriggersService { get; }
}

public interface IActivityFactoryHelper
{
    bool IsDynamicActivity(string activityType);

    string GetActivityTypeIdPropertyName();

    string TryGetTypeId(System.Activities.Activity activity);
}

public interface ILocalTriggersService
{
    bool IsSupported();

    bool IsLocalTrigger(Type activityType);

    bool IsStartTriggers(Type activityType);
}

// Stand-in for the platform's application launcher contract (UiPath.Studio.Shared.Interfaces); the analyzer only registers it.
namespace UiPath.Studio.Shared.Interfaces;

public interface IAppLauncherService
{
}

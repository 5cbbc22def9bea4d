// Stand-in for the platform's application launcher (UiPath.Studio.App.Processes); the analyzer only registers it.
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.Studio.App.Processes;

public sealed class AppLauncherService : IAppLauncherService
{
}

// Stand-in for the platform's wrappers (UiPath.Studio.App.Wrappers): the process environment.
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.Wrappers;

public sealed class EnvironmentWrapper : IEnvironment
{
    public string CurrentDirectory => Environment.CurrentDirectory;
}

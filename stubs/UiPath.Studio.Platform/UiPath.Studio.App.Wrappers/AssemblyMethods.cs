// Stand-in for the platform's assembly wrapper (UiPath.Studio.App.Wrappers): the programs only register it.
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.App.Wrappers;

public sealed class AssemblyMethods : IAssemblyMethods
{
}

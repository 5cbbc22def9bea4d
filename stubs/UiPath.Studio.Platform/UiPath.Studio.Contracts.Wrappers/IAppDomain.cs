// Stand-in for the platform's wrapper contracts (UiPath.Studio.Contracts.Wrappers).
using System.Reflection;

namespace UiPath.Studio.Contracts.Wrappers;

public interface IAppDomain
{
    event ResolveEventHandler AssemblyResolve;
    Assembly[] GetAssemblies();
}

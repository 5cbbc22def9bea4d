// Stand-in for the platform's app-domain wrapper (UiPath.Studio.App.Wrappers), over AppDomain.CurrentDomain.
using System.Reflection;
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.App.Wrappers;

public sealed class AppDomainWrapper : IAppDomain
{
    public event ResolveEventHandler AssemblyResolve
    {
        add => AppDomain.CurrentDomain.AssemblyResolve += value;
        remove => AppDomain.CurrentDomain.AssemblyResolve -= value;
    }

    public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
}

// Stand-in for the platform's service locator contracts (UiPath.Studio.Contracts).
namespace UiPath.Studio.Contracts;

public interface IServiceResolver
{
    T ResolveType<T>();

    object ResolveType(Type serviceType);
}

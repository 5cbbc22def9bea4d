// Stand-in for the platform's service locator contracts (UiPath.Studio.Contracts).
namespace UiPath.Studio.Contracts;

/// <summary>
/// Registrations and resolution. A registration with no lifetime is a singleton; an implementation
/// is also registered as itself. Constructors may ask for nested delegate factories, Func&lt;&gt;,
/// Lazy&lt;&gt; and IEnumerable&lt;&gt; of registered services.
/// </summary>
public interface IServiceLocator : IServiceResolver, IDisposable
{
    void RegisterType<TImplementation>(RegistrationType registrationType = RegistrationType.Singleton, params Type[] services)
        where TImplementation : class;

    void RegisterType<TService, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton)
        where TImplementation : class, TService;

    void RegisterType<TService1, TService2, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton)
        where TImplementation : class, TService1, TService2;

    void RegisterType<TService1, TService2, TService3, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton)
        where TImplementation : class, TService1, TService2, TService3;

    void RegisterType<TService>(Func<IServiceResolver, TService> factory, RegistrationType registrationType = RegistrationType.Singleton)
        where TService : class;

    void RegisterInstance<TService>(TService instance)
        where TService : class;

    void RegisterDecorator<TService, TDecorator>()
        where TDecorator : class, TService;
}

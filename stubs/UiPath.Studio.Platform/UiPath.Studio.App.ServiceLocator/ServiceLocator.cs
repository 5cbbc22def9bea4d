// Stand-in for the platform's service locator (UiPath.Studio.App.ServiceLocator), handing on to Autofac.
using Autofac;
using Autofac.Builder;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.App.ServiceLocator;

public sealed class ServiceLocator : IServiceLocator
{
    private readonly List<Action<ContainerBuilder>> _registrations = new();
    private readonly List<IContainer> _retired = new();
    private readonly object _sync = new();
    private IContainer _container;

    private ServiceLocator()
    {
    }

    public static IServiceLocator New() => new ServiceLocator();

    public void RegisterType<TImplementation>(RegistrationType registrationType = RegistrationType.Singleton, params Type[] services)
        where TImplementation : class
        => Add(b => Lifetime(b.RegisterType<TImplementation>().AsSelf().As(services), registrationType));

    public void RegisterType<TService, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton)
        where TImplementation : class, TService
        => Add(b => Lifetime(b.RegisterType<TImplementation>().As<TService>().AsSelf(), registrationType));

    public void RegisterType<TService1, TService2, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton)
        where TImplementation : class, TService1, TService2
        => Add(b => Lifetime(b.RegisterType<TImplementation>().As<TService1, TService2>().AsSelf(), registrationType));

    public void RegisterType<TService1, TService2, TService3, TImplementation>(RegistrationType registrationType = RegistrationType.Singleton)
        where TImplementation : class, TService1, TService2, TService3
        => Add(b => Lifetime(b.RegisterType<TImplementation>().As<TService1, TService2, TService3>().AsSelf(), registrationType));

    public void RegisterType<TService>(Func<IServiceResolver, TService> factory, RegistrationType registrationType = RegistrationType.Singleton)
        where TService : class
        => Add(b => Lifetime(b.Register(_ => factory(this)).As<TService>(), registrationType));

    public void RegisterInstance<TService>(TService instance)
        where TService : class
        => Add(b => b.RegisterInstance(instance).As<TService>().ExternallyOwned());

    public void RegisterDecorator<TService, TDecorator>()
        where TDecorator : class, TService
        => Add(b => b.RegisterDecorator<TDecorator, TService>());

    public T ResolveType<T>() => Container.Resolve<T>();

    public object ResolveType(Type serviceType) => Container.Resolve(serviceType);

    public void Dispose()
    {
        lock (_sync)
        {
            _container?.Dispose();
            _container = null;
            _retired.ForEach(c => c.Dispose());
            _retired.Clear();
        }
    }

    private IContainer Container
    {
        get
        {
            lock (_sync)
            {
                if (_container == null)
                {
                    var builder = new ContainerBuilder();
                    _registrations.ForEach(r => r(builder));
                    _container = builder.Build();
                }

                return _container;
            }
        }
    }

    // A registration made after the first resolve takes effect at the next one: the container is built anew;
    // the old one, whose instances may still be in use, is disposed with the locator.
    private void Add(Action<ContainerBuilder> registration)
    {
        lock (_sync)
        {
            _registrations.Add(registration);
            if (_container != null)
                _retired.Add(_container);
            _container = null;
        }
    }

    private static void Lifetime<TLimit, TActivatorData, TStyle>(IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration, RegistrationType registrationType)
    {
        if (registrationType == RegistrationType.Singleton)
            registration.SingleInstance();
        else
            registration.InstancePerDependency();
    }
}

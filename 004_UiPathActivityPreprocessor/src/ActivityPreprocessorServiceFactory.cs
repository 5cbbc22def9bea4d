/*
 * Lazily builds one process-wide service locator for the standalone preprocessor: the first call
 * creates it and runs the command-line registrations, and later calls return that same instance.
 */
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;

namespace UiPath.ActivityPreprocessor;

public static class ActivityPreprocessorServiceFactory
{
    private static IServiceLocator _serviceLocator;

    public static IServiceLocator CreateStandaloneActivityPreprocessor()
    {
        if (_serviceLocator == null)
        {
            PerformRegistrations();
        }

        return _serviceLocator;
    }

    private static void PerformRegistrations()
    {
        _serviceLocator = ServiceLocator.New();
        ActivityPreprocessor.CommandLine.ServiceRegistry.RegisterStandalone(_serviceLocator);
    }
}

/*
 * Registers the object browser services with the service locator. The platform wrapper gets a
 * plain type registration, and AnalyzerObjectBrowserInfoService is registered as a singleton under
 * both the general and the analyzer-specific info service interfaces.
 */
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.Platform.Contracts;
using UiPath.Studio.Platform.Wrapper.ResourceHandling;
using UiPath.Workflow.Analyzer.ObjectBrowser.Services;
using UiPath.Workflow.Analyzer.ObjectBrowser.Services.Interfaces;

namespace UiPath.Workflow.Analyzer.ObjectBrowser;

internal static class ServiceRegistry
{
    public static void Register(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<IPlatformWrapper, PlatformWrapper>();
        serviceLocator.RegisterType<IObjectBrowserInfoService, IAnalyzerObjectBrowserInfoService, AnalyzerObjectBrowserInfoService>(RegistrationType.Singleton);
    }
}

/*
 * Binds IWorkflowParserIdBehavior to ParserResolveElementIdBehavior in a service locator.
 * CreateParserBehavior builds that same behavior directly, without going through the locator.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Parser;

namespace UiPath.Studio.DataBaseServer.Parser;

internal static class ServiceRegistry
{
    public static void Register(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<IWorkflowParserIdBehavior, ParserResolveElementIdBehavior>();
    }

    internal static IWorkflowParserIdBehavior CreateParserBehavior()
    {
        return new ParserResolveElementIdBehavior();
    }
}

/*
 * Receives object library registrations from activity code. RegisterContent records, with the info
 * service, the location of the assembly that declares the setter's method. RegisterObjectSelection
 * only raises the selection flag. Neither setter is ever invoked.
 */
using System.Reflection;
using UiPath.Studio.Activities.Api.ObjectLibrary;
using UiPath.Workflow.Analyzer.ObjectBrowser.Services.Interfaces;

namespace UiPath.Workflow.Analyzer.ObjectBrowser.Services;

internal sealed class ContentOperationsService : IContentOperations
{
    private readonly IAnalyzerObjectBrowserInfoService _objectBrowserService;

    public ContentOperationsService(IAnalyzerObjectBrowserInfoService objectBrowserService)
    {
        _objectBrowserService = objectBrowserService;
    }

    public void RegisterContent(Action<IContentDescription> setter)
    {
        // A null setter leaves callerAssembly null, and the registration is ignored.
        var callerAssembly = setter?.Method.DeclaringType!.Assembly;

        if (callerAssembly == null)
        {
            return;
        }

        _objectBrowserService.RegisterAssemblyUsingObjectBrowser(callerAssembly.Location);
    }

    public void RegisterObjectSelection(Action<IObjectSelectionDescription> setter)
    {
        _objectBrowserService.HasSelectionSupport = true;
    }
}

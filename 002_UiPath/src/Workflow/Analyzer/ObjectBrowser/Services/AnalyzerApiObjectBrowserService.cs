/*
 * Library service given to activity code during analysis. Content registration goes to a
 * ContentOperationsService over the shared info service, object operations do nothing, and
 * design-time enforcement is reported as off. Each property read builds a new operations object.
 */
using UiPath.Studio.Activities.Api.ObjectLibrary;
using UiPath.Workflow.Analyzer.ObjectBrowser.Services.Interfaces;

namespace UiPath.Workflow.Analyzer.ObjectBrowser.Services;

internal sealed class AnalyzerApiObjectBrowserService : ILibraryService
{
    private readonly IAnalyzerObjectBrowserInfoService _objectBrowserService;

    public AnalyzerApiObjectBrowserService(IAnalyzerObjectBrowserInfoService objectBrowserService)
    {
        _objectBrowserService = objectBrowserService;
    }

    public IContentOperations Content => new ContentOperationsService(_objectBrowserService);

    public IObjectOperations Objects => new ObjectOperationsNoOp();

    public bool DesignTimeEnforced => false;
}

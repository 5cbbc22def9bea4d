/*
 * Analyzer version of the object browser info service that adds a settable HasSelectionSupport
 * flag. Its optional platform wrapper factory goes to the base unchanged.
 */
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Platform.Contracts;
using UiPath.Workflow.Analyzer.ObjectBrowser.Services.Interfaces;

namespace UiPath.Workflow.Analyzer.ObjectBrowser.Services;

public sealed class AnalyzerObjectBrowserInfoService : ObjectBrowserInfoService, IAnalyzerObjectBrowserInfoService
{
    public AnalyzerObjectBrowserInfoService(Func<IPlatformWrapper> platformWrapperFactory = null) 
        : base(platformWrapperFactory)
    {
    }

    public bool HasSelectionSupport { get; set; }
}

/*
 * Extends the object browser info service with a settable flag for selection support.
 */
using UiPath.Studio.ObjectBrowser.Services.Interfaces;

namespace UiPath.Workflow.Analyzer.ObjectBrowser.Services.Interfaces
{
    public interface IAnalyzerObjectBrowserInfoService : IObjectBrowserInfoService
    {
        bool HasSelectionSupport { get; set; }
    }
}

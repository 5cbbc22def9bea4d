/*
 * Declares how the database server obtains an object browser workflow service and a platform
 * wrapper.
 */
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Platform.Contracts;

namespace UiPath.Studio.DataBaseServer.Services.Interfaces
{
    internal interface IObjectBrowserWorkflowServiceFactory
    {
        IObjectBrowserWorkflowService CreateObjectBrowserWorkflowService();

        IPlatformWrapper CreatePlatformWrapper();
    }
}

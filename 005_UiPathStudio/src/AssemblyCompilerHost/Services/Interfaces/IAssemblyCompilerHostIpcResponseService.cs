/*
 * Contract with one asynchronous method that reports a progress string.
 */
namespace UiPath.Studio.AssemblyCompilerHost.Services.Interfaces;

public interface IAssemblyCompilerHostIpcResponseService
{
    Task ReportProgress(string progress);
}

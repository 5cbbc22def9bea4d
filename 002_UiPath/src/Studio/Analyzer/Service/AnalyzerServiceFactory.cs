/*
 * Hosts the workflow analyzer as an IPC server, pairing it with its callback contract and a host
 * factory.
 */
using UiPath.Analyzer.Shared;
using UiPath.Ipc;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.Analyzer.Service;

internal sealed class AnalyzerServiceFactory(IWorkflowAnalyzer workflowAnalyzer, ServiceHostBuilderWrapper.Factory hostFactory) : IpcServerBase<IWorkflowAnalyzer, IWorkflowAnalyzerCallback>(workflowAnalyzer, hostFactory);

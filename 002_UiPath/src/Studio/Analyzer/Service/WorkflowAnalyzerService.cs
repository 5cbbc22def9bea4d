/*
 * Serves the analyzer's IPC requests on top of WorkflowAnalyzerServiceCore. A handshake registers
 * the client's callback with the execution manager and, when a parent process id is sent, attaches
 * the parent monitor to that process. LoadAssembliesAndConfiguration starts loading assemblies,
 * default metadata and rule configuration in the background and returns at once. The base class
 * and ReloadConfiguration reach that work through GetLoadAssembliesTask.
 */
using System;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Ipc;
using UiPath.Studio.Analyzer.Api;
using UiPath.Studio.Analyzer.AssemblyLoading;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.Ipc.Shared;
using UiPath.Workflow.Analyzer.Execution;
using UiPath.Workflow.Analyzer.Execution.Interfaces;

namespace UiPath.Studio.Analyzer.Service
{
    internal sealed class WorkflowAnalyzerService : WorkflowAnalyzerServiceCore, IWorkflowAnalyzer, IIpcHandshake
    {
        private readonly Func<IIpcServer> _serviceFactoryFactory;
        private readonly IParentProcessMonitor _parentProcessMonitor;
        private readonly IAnalyzerActivitiesSettingsService _apiSettingsService;
        private readonly IAssemblyLoader _assemblyLoader;
        private string _activeProfile;
        /// <summary>
        /// Starts as a completed task, so waiting on it before any load has begun returns
        /// immediately.
        /// </summary>
        private Task _loadAssembliesTask = Task.CompletedTask;

        public WorkflowAnalyzerService(IRuleConfigurationService ruleConfigurationService,
            IAssemblyLoader assemblyLoader,
            Func<IIpcServer> serviceFactoryFactory,
            IParentProcessMonitor parentProcessMonitor,
            IFileSystem fileSystem,
            IWorkflowAnalyzerCallback workflowAnalyzerCallback,
            IAnalyzerExecutionManager analyzerExecutionManager,
            IAnalyzerActivitiesSettingsService apiSettingsService)
            : base(ruleConfigurationService, fileSystem, workflowAnalyzerCallback, analyzerExecutionManager, apiSettingsService)
        {
            _serviceFactoryFactory = serviceFactoryFactory;
            _parentProcessMonitor = parentProcessMonitor;
            _apiSettingsService = apiSettingsService;
            _assemblyLoader = assemblyLoader;
            // The lambda reads the field on each call, so callers get the most recently started
            // load task rather than the one present at construction.
            GetLoadAssembliesTask = () => _loadAssembliesTask;
        }

        public Task Shutdown() => Task.CompletedTask;

        public Task OnConnectionEstablished() => Task.CompletedTask;

        public Task<bool> Handshake(Message<HandshakeArgs> m)
        {
            _analyzerExecutionManager.AddAnalyzerCallback(m.Client.GetCallback<IWorkflowAnalyzerCallback>());

            var handshake = m.Payload;
            
            if (handshake.ParentProcessId.HasValue)
            {
                _parentProcessMonitor.Attach(handshake.ParentProcessId.Value);
            }
            
            return Task.FromResult(true);
        }

        public Task LoadAssembliesAndConfiguration(string[] paths, string profileKey, bool hasSettings)
        {
            // Set synchronously, before the background work starts.
            _apiSettingsService.CanLoadSettings = hasSettings;

            // The returned task completes without waiting for this work, so failures surface only
            // where this task is awaited.
            _loadAssembliesTask = Task.Run(async () =>
            {
                // Null paths skip assembly loading and the bin resolver, but the profile is still
                // recorded and the configuration still loaded.
                if (paths != null)
                {
                    _assemblyLoader.LoadAssemblies(paths);
                    _assemblyLoader.EnableBinResolver();
                }

                _activeProfile = profileKey;

                _assemblyLoader.RegisterDefaultMetadata(profileKey);

                await _ruleConfigurationService.LoadConfiguration(profileKey); 
            });

            return Task.CompletedTask;
        }

        public async Task ReloadConfiguration()
        {
            // Waits for a pending load so that _activeProfile holds the profile it set; a failure
            // in that load is rethrown here.
            await GetLoadAssembliesTask();
            await _ruleConfigurationService.LoadConfiguration(_activeProfile);
        }
    }
}

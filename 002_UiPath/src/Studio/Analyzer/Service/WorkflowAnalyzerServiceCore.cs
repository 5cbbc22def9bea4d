/*
 * Fronts the workflow analyzer. Rule configuration calls go straight to the rule configuration
 * service. Analysis and validation calls run one at a time behind a single-slot semaphore. Each
 * analysis request checks its work item, loads activity settings from the project's folder, waits
 * for the assembly-loading task and then hands the item to the execution manager. Failures other
 * than cancellation are sent through the callback as an error message with the exception text,
 * then rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Analyzer.Shared.Governance.Models;
using UiPath.Studio.Analyzer.Api;
using UiPath.Studio.Analyzer.LocalizationResources;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Workflow.Analyzer.Execution.Interfaces;

namespace UiPath.Studio.Analyzer.Service
{
    public class WorkflowAnalyzerServiceCore : IWorkflowAnalyzerCore
    {
        protected readonly IRuleConfigurationService _ruleConfigurationService;
        protected readonly IFileSystem _fileSystem;
        private readonly IWorkflowAnalyzerCallback _workflowAnalyzerCallback;
        protected readonly IAnalyzerExecutionManager _analyzerExecutionManager;
        private readonly IAnalyzerActivitiesSettingsService _apiSettingsService;
        /// <summary>
        /// Defaults to an already-completed task, so calls go ahead at once until a real loader is
        /// assigned; rule reads, rule updates, saves and analysis preparation all await it first.
        /// </summary>
        internal Func<System.Threading.Tasks.Task> GetLoadAssembliesTask { get; set; } =
            () => { return System.Threading.Tasks.Task.CompletedTask; };


        /// <summary>
        /// Initial and maximum count are both one, so only one analysis or validation request runs
        /// at a time and later requests wait in RunUsingSemaphore.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        public WorkflowAnalyzerServiceCore(IRuleConfigurationService ruleConfigurationService, IFileSystem fileSystem, IWorkflowAnalyzerCallback workflowAnalyzerCallback, IAnalyzerExecutionManager analyzerExecutionManager, IAnalyzerActivitiesSettingsService  apiSettingsService)
        {
            _ruleConfigurationService = ruleConfigurationService;
            _fileSystem = fileSystem;
            _workflowAnalyzerCallback = workflowAnalyzerCallback;
            _analyzerExecutionManager = analyzerExecutionManager;
            _apiSettingsService = apiSettingsService;
        }

        public Task SetRulesFilters(GovernanceRulesConfig rulesConfig, List<string> ruleFilters)
        {
            _ruleConfigurationService.SetRulesFilters(rulesConfig, ruleFilters);
            // Returns a completed task whose result is true, even though callers only see a plain
            // Task.
            return Task.FromResult(true);
        }

        public async Task<IReadOnlyCollection<ConfigurationEntry>> GetRules()
        {
            // Awaited first so that rules coming from loaded assemblies are present before the
            // entries are read.
            await GetLoadAssembliesTask();
            return _ruleConfigurationService.GetEntries();
        }

        public async Task<bool> NotifyConfigurationChanged()
        {
            // Nothing here is awaited, so the method finishes synchronously and returns true once
            // the execution manager has been told.
            _analyzerExecutionManager.OnConfigurationChanged();
            return true;
        }

        public async Task UpdateRules(IReadOnlyCollection<ConfigurationEntry> entries)
        {
            await GetLoadAssembliesTask();
            _ruleConfigurationService.UpdateEntries(entries);
        }

        public async Task SaveRules()
        {
            // The configuration is saved before the notification below, so the execution manager
            // is only told after the save completes.
            await GetLoadAssembliesTask();
            await _ruleConfigurationService.SaveConfiguration();
            _analyzerExecutionManager.OnConfigurationChanged();
        }

        public Task SetAdditionalRuleFolder(string additionalRuleFolder, string fileFilter = null)
        {
            _ruleConfigurationService.SetAdditionalRuleFolder(additionalRuleFolder, fileFilter);
            return Task.CompletedTask;
        }

        public Task SetCustomRuleConfigFilePath(string configFilePath)
        {
            _ruleConfigurationService.SetCustomRuleConfigFilePath(configFilePath);
            return Task.CompletedTask;
        }

        public Task CancelAll()
        {
            _analyzerExecutionManager.CancelAll();
            return Task.CompletedTask;
        }

        public async Task<bool> AnalyzeFiles(ProjectWorkItem projectWorkItem)
        {
            return await RunUsingSemaphore(async () =>
            {
                // Checked inside the semaphore but outside ExecuteWithErrorCallback, so a null
                // work item or null Files list throws ArgumentNullException without sending any
                // callback message.
                ThrowIfInvalidInput(projectWorkItem, true);
                return await ExecuteWithErrorCallback(async () =>
                {
                    // Settings and assemblies are readied for this project before the execution
                    // manager runs; the same preparation precedes all four analysis entry points.
                    await Prepare(projectWorkItem.Path);
                    return await _analyzerExecutionManager.AnalyzeFiles(projectWorkItem);
                }, strings.FilesAnalyzeError);
            });
        }

        public async Task<bool> AnalyzeProject(ProjectWorkItem projectWorkItem)
        {
            return await RunUsingSemaphore(async () =>
            {
                ThrowIfInvalidInput(projectWorkItem, true);
                return await ExecuteWithErrorCallback(async () =>
                {
                    await Prepare(projectWorkItem.Path);
                    return await _analyzerExecutionManager.AnalyzeProject(projectWorkItem);
                }, strings.ProjectAnalyzeError);
            });
        }

        public async Task<bool> ValidateProject(ProjectWorkItem projectWorkItem)
        {
            return await RunUsingSemaphore(async () =>
            {
                ThrowIfInvalidInput(projectWorkItem, true);
                return await ExecuteWithErrorCallback(async () =>
                {
                    await Prepare(projectWorkItem.Path);
                    // Unlike AnalyzeProject, this path calls ValidateFiles, and a failure is
                    // reported with the light-validation error text.
                    return await _analyzerExecutionManager.ValidateFiles(projectWorkItem);
                }, strings.ProjectLightValidationError);
            });
        }

        public async Task<bool> AnalyzeProjectDefinition(ProjectWorkItem projectWorkItem)
        {
            return await RunUsingSemaphore(async () =>
            {
                ThrowIfInvalidInput(projectWorkItem, true);
                return await ExecuteWithErrorCallback(async () =>
                {
                    await Prepare(projectWorkItem.Path);
                    return await _analyzerExecutionManager.AnalyzeProjectDefinition(projectWorkItem);
                }, strings.ProjectDefinitionAnalyzeError);
            });
        }

        private async Task Prepare(string projectPath)
        {
            // Settings are loaded before the assembly task is awaited.
            LoadSettings(projectPath);
            await GetLoadAssembliesTask(); 
        }

        private void LoadSettings(string projectPath)
        {
            // Settings come from the parent folder of the given path; for example
            // "C:\p\project.json" loads from "C:\p".
            var directoryName = _fileSystem.Path.GetDirectoryName(projectPath);
            _apiSettingsService.Load(directoryName);
        }

        private void ThrowIfInvalidInput(ProjectWorkItem args, bool checkFiles = false)
        {
            if (args is null)
            {
                throw new ArgumentNullException(nameof(args));
            }
            // Files is only checked when checkFiles is true; both failures name "args" as the
            // parameter.
            if (checkFiles && args.Files is null)
            {
                throw new ArgumentNullException(nameof(args));
            }
        }

        private async Task<bool> ExecuteWithErrorCallback(Func<Task<bool>> action, string errorMessage)
        {
            try
            {
                return await action();
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown without a callback message, so a cancelled run is not
                // reported as an analyzer error.
                throw;
            }
            catch (Exception ex)
            {
                // The error is reported first and then the original exception is rethrown, so the
                // caller still sees the failure.
                await SendCallbackMessageAsync(ex, errorMessage);
                throw;
            }
        }

        private async Task SendCallbackMessageAsync(Exception ex, string message)
        {
            // Description joins the localized message, a period, a newline, a space and the
            // exception's full ToString text; for example "Analyze failed." followed by "
            // System.IO.IOException: ...".
            var analyzerMessage = new AnalyzerMessage
            {
                Description = $"{message}.{Environment.NewLine} {ex}",
                ErrorSeverity = TraceLevel.Error,
            };
            await _workflowAnalyzerCallback.SendMessage(analyzerMessage);
        }

        private async Task<bool> RunUsingSemaphore(Func<Task<bool>> func)
        {
            try
            {
                await _semaphore.WaitAsync();
                // Waiting happens inside the try, so the finally below runs whenever this block is
                // left, whether func returns or throws.
                return await func();
            }
            finally
            {
                // Releasing in finally frees the slot even when func throws, so one failed request
                // does not block every later one.
                _semaphore.Release();
            }
        }
    }
}

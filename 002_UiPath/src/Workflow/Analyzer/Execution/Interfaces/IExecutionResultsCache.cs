/*
 * Declares a cache of execution results keyed by file. A file hash decides whether a file needs
 * updating. The cache has hooks for completed work, cancelled work and configuration changes.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Execution;

namespace UiPath.Workflow.Analyzer.Execution.Interfaces
{
    internal interface IExecutionResultsCache
    {
        bool NeedsUpdate(string fileName, byte[] fileHash);
        IReadOnlyCollection<ExecutionResult> GetResults(string filePath);
        void SaveResult(ExecutionResult executionResult);

        void OnWorkCompleted();

        void OnWorkCancelled();
        void OnConfigurationChanged();
    }
}

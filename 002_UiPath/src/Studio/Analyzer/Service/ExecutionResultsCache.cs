/*
 * Caches rule execution results per workflow file across analysis runs, keyed by path with
 * alternate separators turned into the main one. During a run, NeedsUpdate registers each file and
 * its hash in a pending map, and SaveResult appends results to that entry. OnWorkCompleted
 * replaces the completed map with the pending one; cancellation drops only the pending map, and a
 * configuration change drops both. A file is skipped only when the completed map holds the same
 * hash bytes. Metadata results are passed to the metadata cache, which is cleared when a run ends.
 */
using System.Collections.Concurrent;
using System.IO;
using UiPath.Studio.Analyzer.Execution;
using UiPath.Studio.Analyzer.Execution.Jobs;
using UiPath.Studio.Analyzer.Models;
using UiPath.Workflow.Analyzer.Execution.Interfaces;
using Trace = System.Diagnostics.Trace;

namespace UiPath.Studio.Analyzer.Service
{
    internal sealed class ExecutionResultsCache : IExecutionResultsCache
    {
        private readonly IMetadataCache _metadataCache;

        // store the resulsts temporary while the work on file is not completed
        private readonly ConcurrentDictionary<string, FileExecutionResultsCache> _tmpFilesResultsCache = new();

        // store just the result for files with completed jobs
        private readonly ConcurrentDictionary<string, FileExecutionResultsCache> _filesResultsCache = new();

        public ExecutionResultsCache(IMetadataCache metadataCache) => _metadataCache = metadataCache;

        public bool NeedsUpdate(string fileName, byte[] fileHash)
        {
            var normalizedFileName = NormalizePath(fileName);

            // TryAdd keeps the first entry for a path within a run, so a second call with another
            // hash replaces neither the stored hash nor its results. The entry is added even when
            // false is returned, so the file still moves to the completed map at the end of the
            // run.
            _tmpFilesResultsCache.TryAdd(normalizedFileName, new FileExecutionResultsCache
            {
                FileHash = fileHash,
                ExecutionResults = new ConcurrentQueue<ExecutionResult>()
            });

            // Example: a file stored last run with hash bytes {1,2} and passed {1,2} now returns
            // false; any other bytes, or no stored entry, return true.
            if (_filesResultsCache.TryGetValue(normalizedFileName, out var cachedData) 
                && cachedData.FileHash.SequenceEqual(fileHash))
            {
                return false;
            }

            return true;
        }

        public IReadOnlyCollection<ExecutionResult> GetResults(string filePath)
        {
            // Copies into a new list, which is empty when the file has no completed entry; results
            // of a run still in progress are not visible here.
            var results = new List<ExecutionResult>();
            var normalizedFileName = NormalizePath(filePath);

            if (_filesResultsCache.TryGetValue(normalizedFileName, out var result))
            {
                foreach (var executionResult in result.ExecutionResults)
                {
                    results.Add(executionResult);
                }
            }

            return results;
        }

        public void SaveResult(ExecutionResult executionResult)
        {
            if (IsMetadataResult(executionResult))
            {
                // Metadata is forwarded first, and the result then goes through the same file
                // check as any other result.
                _metadataCache.ProcessResult(executionResult);
            }

            if (!ShouldSaveResult(executionResult, out var filePath))
            {
                // An AnalyzeWorkflowJob result drops the file's pending entry, so its later
                // results in this run are discarded and the file is missing from the completed map
                // afterwards. Other unmatched job kinds give no path and change nothing.
                if (filePath is not null)
                {
                    var normalizedFileName = NormalizePath(filePath);
                    _tmpFilesResultsCache.TryRemove(normalizedFileName, out _);
                }
                return;
            }

            var normalizedPath = NormalizePath(filePath);
            // Results for paths that NeedsUpdate never registered are dropped.
            if (_tmpFilesResultsCache.TryGetValue(normalizedPath, out var result))
            {
                result.ExecutionResults.Enqueue(executionResult);
            }
        }

        public void OnWorkCompleted()
        {
            // Files not registered during this run leave the completed map.
            _filesResultsCache.Clear();
                
            foreach (var analyzedFile in _tmpFilesResultsCache)
            {
                _filesResultsCache.TryAdd(analyzedFile.Key,  analyzedFile.Value);
            }

            _tmpFilesResultsCache.Clear();
            _metadataCache.Clear();
        }

        public void OnWorkCancelled()
        {
            // The completed map from the last finished run stays, so unchanged files can still be
            // skipped.
            _tmpFilesResultsCache.Clear();
            _metadataCache.Clear();
        }

        public void OnConfigurationChanged()
        {
            // Clearing both maps makes NeedsUpdate return true for every file.
            _filesResultsCache.Clear();
            _tmpFilesResultsCache.Clear();
            _metadataCache.Clear();
        }

        private static string NormalizePath(string path)
        {
            // Only separators are unified; keys stay case-sensitive, so paths that differ in
            // letter case are separate entries.
            return path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        }

        private static bool ShouldSaveResult(ExecutionResult executionResult, out string filePath)
        {
            // Rule and counter jobs are tied to a file and kept. The whole-workflow job yields a
            // path but is not kept.
            switch (executionResult.AffectedJob)
            {
                case RuleJob<IActivityModel> activityModelJob:
                    filePath = activityModelJob.FileName;
                    return true;

                case RuleJob<IVariableContainer> variableContainerJob:
                    filePath = variableContainerJob.FileName;
                    return true;

                case RuleJob<IWorkflowModel> workflowModelJob:
                    filePath = workflowModelJob.FileName;
                    return true;

                case CounterJob<IActivityModel> activityCounterJob:
                    filePath = activityCounterJob.FileName;
                    return true;

                case AnalyzeWorkflowJob analyzeWorkflowJob:
                    filePath = analyzeWorkflowJob.FileName;
                    return false;
                
                default:
                    filePath = null;
                    return false;
            }
        }

        private static bool IsMetadataResult(ExecutionResult executionResult) => 
            executionResult.AffectedJob is MetadataJob<IProjectModel>;

        private class FileExecutionResultsCache
        {
            public byte[] FileHash { get; set; }

            public ConcurrentQueue<ExecutionResult> ExecutionResults { get; set; }
        }
    }
}

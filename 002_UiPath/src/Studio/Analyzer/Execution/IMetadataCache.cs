/*
 * Declares a cache that takes execution results one at a time and can be cleared.
 */
namespace UiPath.Studio.Analyzer.Execution
{
    internal interface IMetadataCache
    {
        void ProcessResult(ExecutionResult executionResult);
        void Clear();
    }
}

/*
 * Stamps rule, counter and metadata identity onto messages built by ExecutionResultExtensions.
 * Rule messages keep the result's severity only when the result has errors. Counter messages are
 * always Info.
 */
using System.Diagnostics;
using UiPath.Analyzer.Shared;
using UiPath.Studio.Analyzer.Execution.Jobs;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.Execution;

internal static class JobExtensions
{
    internal static void UpdateAnalyzerMessage<T>(this RuleJob<T> job, ExecutionResult executionResult, AnalyzerMessage message)
        where T : IInspectionObject
    {
        // The null-forgiving operator assumes Rule was assigned when the job was set up.
        message.ErrorCode = job.Rule!.Id;
        message.RuleName = job.Rule!.Name;

        // A rule that ran without errors gets severity Off, which ToAnalyzerMessage then filters
        // out.
        if (!executionResult.HasErrors)
        {
            message.ErrorSeverity = TraceLevel.Off;
        }
    }

    internal static void UpdateAnalyzerMessage<T>(this CounterJob<T> job, ExecutionResult executionResult, AnalyzerMessage message)
        where T : IInspectionObject
    {
        message.FilePath = job.FileName;
        message.ErrorCode = job.Counter.Id;
        message.RuleName = job.Counter.Name;
        // Description is overwritten with the recommendation. The caller moves the original text
        // into Recommendation afterwards.
        message.Description = executionResult.RecommendationMessage;
        message.ErrorSeverity = TraceLevel.Info;
    }

    internal static void UpdateMetadataMessage<T>(this MetadataJob<T> job, AnalyzerMetadataMessage message)
        where T : IInspectionObject
    {
        message.MetadataId = job.Metadata.Id;
        message.MetadataName = job.Metadata.Name;
    }
}

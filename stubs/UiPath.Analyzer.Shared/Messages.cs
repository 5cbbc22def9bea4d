// Stand-in for the analyzer's result messages (UiPath.Analyzer.Shared) sent to the client.
using System.Diagnostics;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Studio.Activities.Api.Analyzer.Rules;

namespace UiPath.Analyzer.Shared.Interfaces
{
    public interface IAnalyzerMessage
    {
        TraceLevel ErrorSeverity { get; }
    }

    public interface IRule
    {
    }
}

namespace UiPath.Analyzer.Shared
{
    public class AnalyzerMessage : IAnalyzerMessage
    {
        public string ErrorCode { get; set; }
        public string RuleName { get; set; }
        public string Description { get; set; }
        public TraceLevel ErrorSeverity { get; set; }
        public string FilePath { get; set; }
        public UiPath.Shared.Workflow.CompositeActivityId ActivityId { get; set; }
        public string ActivityDisplayName { get; set; }
        public string WorkflowDisplayName { get; set; }
        public AnalyzerItem Item { get; set; }
        public string Recommendation { get; set; }
        public string DocumentationLink { get; set; }
    }

    public class AnalyzerMetadataMessage : IAnalyzerMessage
    {
        public MetadataType MetadataType { get; set; }
        /// <summary>The metadata message as JSON.</summary>
        public string Metadata { get; set; }
        public string MetadataId { get; set; }
        public string MetadataName { get; set; }
        public TraceLevel ErrorSeverity { get; set; } = TraceLevel.Verbose;
    }

    public enum AnalyzerItemType
    {
        Variable,
        Argument,
        Dependency
    }

    /// <summary>The variable, argument or dependency a message is about.</summary>
    public class AnalyzerItem
    {
        public string Name { get; set; }
        public AnalyzerItemType Type { get; set; }
    }
}

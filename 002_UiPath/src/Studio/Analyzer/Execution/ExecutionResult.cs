/*
 * Holds what a job reports, plus the jobs to run after it; three factories cover the common
 * endings.
 */
using System.Diagnostics;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.LocalizationResources;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Analyzer.Execution;

/// <summary>
/// The outcome of one job: its messages, and the jobs it hands on.
/// </summary>
internal sealed class ExecutionResult
{
    public bool HasErrors { get; set; }

    public ICollection<string> Messages { get; set; } = new List<string>();

    public ICollection<InspectionMessage> InspectionMessages { get; set; } = new List<InspectionMessage>();

    public List<ErrorSource> ValidationErrors { get; set; } = new();

    public TraceLevel ErrorLevel { get; set; }

    public string RecommendationMessage { get; set; }

    public string DocumentationLink { get; set; }

    public IProcessingJob AffectedJob { get; set; }

    /// <summary>
    /// Empty by default; a result whose list stays empty starts no further jobs under its ticket.
    /// </summary>
    public List<IProcessingJob> NextJobs { get; set; } = new();

    /// <summary>
    /// A cancelled result has no errors and no affected job, and its trace level is Off.
    /// </summary>
    public static ExecutionResult Cancelled() => new()
    {
        ErrorLevel = TraceLevel.Off,
        Messages = new List<string> { strings.ExecutionCancelled }
    };

    public static ExecutionResult Error(IProcessingJob job, string message) => new()
    {
        HasErrors = true,
        ErrorLevel = TraceLevel.Error,
        Messages = new List<string> { message },
        AffectedJob = job
    };

    /// <summary>
    /// Warning also sets HasErrors, so checks on HasErrors treat it like an error even though its
    /// level is Warning; only the exception's message is kept.
    /// </summary>
    public static ExecutionResult Warning(IProcessingJob job, Exception exception) => new()
    {
        HasErrors = true,
        ErrorLevel = TraceLevel.Warning,
        Messages = new List<string> { exception.Message },
        AffectedJob = job
    };
}

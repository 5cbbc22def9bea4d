/*
 * Runs one counter over all inspection objects collected for it and reports the outcome as an
 * info-level execution result. Counter and InspectionObjects must be set before execution; a
 * missing counter makes Inspect throw, which JobBase.Execute converts into an error result.
 */
using System.Diagnostics;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Service;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Contracts.Utils;

namespace UiPath.Studio.Analyzer.Execution.Jobs;

internal sealed class CounterJob<T> : JobBase
    where T : IInspectionObject
{
    private readonly IUrlService _urlService;
    private readonly IApplicationInfoService _applicationInfoService;

    /// <summary>
    /// Filled by the creating job, which adds one object per match while walking workflows or
    /// activities.
    /// </summary>
    public List<T> InspectionObjects { get; set; } = new List<T>();
    public CounterJob(ITicket jobTicket, IUrlService urlService, IApplicationInfoService applicationInfoService)
        : base(jobTicket)
    {
        _urlService = urlService;
        _applicationInfoService = applicationInfoService;
    }

    public string FileName { get; set; }
    public Counter<T> Counter { get; set; }

    protected override ExecutionResult ExecuteInternal()
    {
        if (IsCancellationRequested())
        {
            return ExecutionResult.Cancelled();
        }

        // The counter itself is passed as the second argument of its own Inspect call.
        var analyzerResult = Counter.Inspect(InspectionObjects, Counter);
        
        // A link from the inspection is kept; only when absent is one built from the current
        // application version and the counter id.
        analyzerResult.DocumentationLink ??= 
            _urlService.GetRulesHelpUrl(_applicationInfoService.CurrentVersion, Counter.Id);

        return new ExecutionResult
        {
            HasErrors = analyzerResult.HasErrors,
            Messages = analyzerResult.Messages,
            InspectionMessages =analyzerResult.InspectionMessages,
            ErrorLevel = TraceLevel.Info,
            RecommendationMessage = Studio.Analyzer.LocalizationResources.strings.CounterDescription,
            DocumentationLink = analyzerResult.DocumentationLink,
            AffectedJob = this
        };
    }
}

/*
 * Runs one rule against one inspection object as a cancellable job and maps the rule's result into
 * an ExecutionResult, adding a help link when the rule supplied none.
 */
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Execution;
using UiPath.Studio.Analyzer.LocalizationResources;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.Contracts.Utils;

namespace UiPath.Studio.Analyzer.Execution.Jobs
{
    internal sealed class RuleJob<T> : JobBase
        where T : IInspectionObject
    {
        /// <summary>
        /// Filled with the recommendation, the localized LearnMore label and the link, which
        /// appends a Markdown-style link after the text.
        /// </summary>
        private const string RecommendationMessageWithRuleUrl = "{0} [{1}]({2})";
        private readonly IUrlService _urlService;
        private readonly Service.IApplicationInfoService _applicationInfoService;

        public RuleJob(ITicket jobTicket, IUrlService urlService, Service.IApplicationInfoService applicationInfoService)
            : base(jobTicket)
        {
            _urlService = urlService;
            _applicationInfoService = applicationInfoService;
        }

        public string FileName { get; set; }

        public Rule<T> Rule { get; set; }

        public T InspectionObject { get; set; }

        protected override ExecutionResult ExecuteInternal()
        {
            if (IsCancellationRequested())
            {
                return ExecutionResult.Cancelled();
            }

            InspectionResult inspectionResult;
            // Unlike MetadataJob, this method does not catch exceptions from Rule.Inspect.
            inspectionResult = Rule.Inspect(InspectionObject, Rule);
            // ??= keeps a link the rule set itself and asks the URL service, with the current
            // application version and the rule id, only when the link is null.
            inspectionResult.DocumentationLink ??= _urlService.GetRulesHelpUrl(_applicationInfoService.CurrentVersion, Rule.Id);

            return new ExecutionResult
            {
                HasErrors = inspectionResult.HasErrors,
                Messages = inspectionResult.Messages,
                InspectionMessages = inspectionResult.InspectionMessages,
                ErrorLevel = inspectionResult.ErrorLevel,
                RecommendationMessage = string.IsNullOrEmpty(inspectionResult.DocumentationLink)
                    ? inspectionResult.RecommendationMessage
                    : string.Format(RecommendationMessageWithRuleUrl, inspectionResult.RecommendationMessage,
                        strings.LearnMore, inspectionResult.DocumentationLink),
                DocumentationLink = inspectionResult.DocumentationLink,
                AffectedJob = this
            };
        }
    }
}

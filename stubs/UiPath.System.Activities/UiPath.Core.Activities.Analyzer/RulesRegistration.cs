// Stand-in for an activities package's analyzer rules: development rules on activities, workflows (with a
// parameter) and the project definition, a project rule of the business profile, and an activity counter.
using System.Diagnostics;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Core.Activities.Analyzer;

public sealed class RulesRegistration : IRegisterAnalyzerConfiguration
{
    public void Initialize(IAnalyzerConfigurationService workflowAnalyzerConfigService)
    {
        workflowAnalyzerConfigService.AddRule(new Rule<IActivityModel>("Activity keeps its default name", "SA-DBP-001", InspectDefaultName)
        {
            RecommendationMessage = "Give the activity a name that says what it does.",
            ErrorLevel = TraceLevel.Warning
        });

        var tooManyArguments = new Rule<IWorkflowModel>("Workflow has too many arguments", "SA-DBP-002", InspectArgumentCount)
        {
            RecommendationMessage = "Split the workflow or group its arguments.",
            ErrorLevel = TraceLevel.Warning,
            ApplicableScopes = new List<string> { "DevelopmentRule", "BusinessRule" }
        };
        tooManyArguments.Parameters.Add(MaxArguments, new Parameter { DefaultValue = "10", LocalizedDisplayName = "Largest number of arguments", ConstraintRegex = "^[0-9]+$" });
        workflowAnalyzerConfigService.AddRule(tooManyArguments);

        workflowAnalyzerConfigService.AddRule(new Rule<IProjectModel>("Project has no entry point", "SA-PRJ-001", InspectEntryPoint)
        {
            RecommendationMessage = "Set the project's main workflow.",
            ErrorLevel = TraceLevel.Error,
            ApplicableScopes = new List<string> { "BusinessRule" }
        });

        workflowAnalyzerConfigService.AddRule(new Rule<IProjectSummary>("Project name has spaces", "SA-PRJ-002", InspectProjectName)
        {
            RecommendationMessage = "Name the project without spaces.",
            ErrorLevel = TraceLevel.Info
        });

        workflowAnalyzerConfigService.AddCounter(new Counter<IActivityModel>("Activities", "SA-ANA-001", CountActivities));
    }

    private const string MaxArguments = "MaxArguments";

    private static InspectionResult InspectDefaultName(IActivityModel activity, Rule rule)
    {
        var typeName = activity.Type?.Split(',')[0].Split('.').Last();
        return typeName == null || activity.DisplayName != typeName
            ? new InspectionResult()
            : Report(rule, $"'{activity.DisplayName}' keeps the name of its type.");
    }

    private static InspectionResult InspectArgumentCount(IWorkflowModel workflow, Rule rule)
    {
        var parameter = rule.Parameters[MaxArguments];
        var max = int.Parse(parameter.Value ?? parameter.DefaultValue);
        var count = workflow.Arguments?.Count ?? 0;
        return count <= max ? new InspectionResult() : Report(rule, $"{workflow.DisplayName} has {count} arguments, more than {max}.");
    }

    private static InspectionResult InspectEntryPoint(IProjectModel project, Rule rule)
        => project.EntryPoint != null ? new InspectionResult() : Report(rule, $"{project.DisplayName} has no entry point.");

    private static InspectionResult InspectProjectName(IProjectSummary project, Rule rule)
        => project.DisplayName?.Contains(' ') != true ? new InspectionResult() : Report(rule, $"'{project.DisplayName}' has spaces.");

    private static InspectionResult Report(Rule rule, string message) => new()
    {
        HasErrors = true,
        ErrorLevel = rule.ErrorLevel,
        RecommendationMessage = rule.RecommendationMessage,
        Messages = { message }
    };

    private static InspectionResult CountActivities(List<IActivityModel> activities, Counter counter) => new()
    {
        HasErrors = true,
        Messages = { $"{activities.Count} activities" }
    };
}

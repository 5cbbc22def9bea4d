/*
 * Turns one analyzer ExecutionResult into a flat list of IAnalyzerMessage records. Each plain
 * message, inspection message and validation error becomes one record. Shared fields such as
 * severity, recommendation and documentation link come from the result. The runtime type of the
 * result's AffectedJob decides the file path, the activity id and, through JobExtensions, the rule
 * or counter identity. Metadata inspections instead become AnalyzerMetadataMessage records
 * carrying a JSON payload. Records left at severity Off are dropped at the end, so a rule job that
 * found no errors contributes nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Execution.Jobs;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared;
using UiPath.Studio.Identities;
using UiPath.Workflow.Analyzer.Execution.Interfaces;
using ActivityMessage = UiPath.Studio.Activities.Api.Analyzer.Rules.ActivityMessage;
using ArgumentModel = UiPath.Studio.DataBaseServer.Shared.Models.Workflow.ArgumentModel;
using MetadataMessage = UiPath.Studio.Activities.Api.Analyzer.Rules.MetadataMessage;
using PackageRelatedMessage = UiPath.Studio.Activities.Api.Analyzer.Rules.ProjectMessage;
using VariableModel = UiPath.Studio.DataBaseServer.Shared.Models.Workflow.VariableModel;

namespace UiPath.Studio.Analyzer.Execution;

internal static class ExecutionResultExtensions
{
    /// <summary>
    /// Records are appended in a fixed order: plain messages, then inspection messages, then
    /// validation errors. The returned list keeps that order.
    /// </summary>
    internal static IEnumerable<IAnalyzerMessage> ToAnalyzerMessage(this ExecutionResult executionResult)
    {
        var analyzerMessages = new List<IAnalyzerMessage>();
        foreach (var resultMessage in executionResult.Messages)
        {
            analyzerMessages.Add(CreateAnalyzerMessageFromResultMessage(resultMessage, executionResult));
        }

        foreach (var inspectMessage in executionResult.InspectionMessages)
        {
            analyzerMessages.Add(CreateAnalyzerMessageFromInspectionMessage(inspectMessage, executionResult));
        }

        // Validation errors skip the job switch. Their code, rule name, severity and file come
        // from the error itself, and they get no recommendation or documentation link.
        foreach (var projectError in executionResult.ValidationErrors)
        {
            analyzerMessages.Add(new AnalyzerMessage
            {
                ErrorCode = projectError.Code,
                Description = projectError.Description,
                FilePath = projectError.File,
                RuleName = projectError.RuleName,
                ErrorSeverity = projectError.Severity,
                ActivityId = projectError.ErrorDetails?.ActivityId,
            });
        }

        // With nothing to report, one record with an empty description still stands for the job's
        // outcome. For a counter job it carries the counter's values at Info severity. For a rule
        // job without errors its severity is set to Off, so it is removed by the next step.
        if (analyzerMessages.Count == 0)
        {
            analyzerMessages.Add(CreateAnalyzerMessageFromResultMessage(string.Empty, executionResult));
        }

        // This filter also removes records that UpdateAnalyzerMessage downgraded because the
        // result had HasErrors false.
        analyzerMessages.RemoveAll(m => m.ErrorSeverity == TraceLevel.Off);
        return analyzerMessages;
    }

    /// <summary>
    /// Metadata inspections take a separate path. Every other inspection starts from the same base
    /// record as a plain message and is then enriched according to its subtype.
    /// </summary>
    private static IAnalyzerMessage CreateAnalyzerMessageFromInspectionMessage(
        InspectionMessage inspectionMessage,
        ExecutionResult executionResult)
    {
        if (inspectionMessage is MetadataMessage metadataInspection)
        {
            return CreateAnalyzerMetadataMessageFromResultMessage(metadataInspection, executionResult);
        }

        var analyzerMessage = CreateAnalyzerMessageFromResultMessage(inspectionMessage.Message, executionResult);
        if (inspectionMessage is ActivityMessage activityMessage)
        {
            // The inspection's own activity id replaces the one derived from the job only when
            // present. Otherwise the job's id stays.
            if (activityMessage.ActivityId != null)
            {
                analyzerMessage.ActivityId = CompositeActivityIdFactory.FromIdRef(activityMessage.ActivityId);
            }

            analyzerMessage.ActivityDisplayName = activityMessage.ActivityDisplayName;
            // An Item is attached only when the source member is a variable. Any other source
            // member leaves Item unset.
            if (activityMessage.SourceMember is VariableModel variableModel)
            {
                analyzerMessage.Item = new AnalyzerItem
                {
                    Name = variableModel.DisplayName,
                    Type = AnalyzerItemType.Variable,
                };
            }
        }
        else if (inspectionMessage is WorkflowMessage workflowMessage)
        {
            if (workflowMessage.SourceMember is ArgumentModel argument)
            {
                analyzerMessage.Item = new AnalyzerItem
                {
                    Name = argument.DisplayName,
                    Type = AnalyzerItemType.Argument,
                };
            }

            analyzerMessage.WorkflowDisplayName = workflowMessage.DisplayName;
        }
        else if (inspectionMessage is PackageRelatedMessage packageRelatedMessage)
        {
            // A package-related message without a dependency gets no Item.
            if (packageRelatedMessage.Dependency != null)
            {
                analyzerMessage.Item = new AnalyzerItem
                {
                    Name = packageRelatedMessage.Dependency.Name,
                    Type = AnalyzerItemType.Dependency,
                };
            }
        }

        // A null FilePath on the inspection keeps whatever path the job case assigned.
        if (inspectionMessage.FilePath is not null)
        {
            analyzerMessage.FilePath = inspectionMessage.FilePath;
        }

        return analyzerMessage;
    }

    /// <summary>
    /// Only the first matching case applies. A job type matching no case leaves FilePath, ErrorCode
    /// and RuleName unset, and severity stays at the result's ErrorLevel.
    /// </summary>
    private static AnalyzerMessage CreateAnalyzerMessageFromResultMessage(
        string resultMessage,
        ExecutionResult executionResult)
    {
        var analyzerMessage = new AnalyzerMessage
        {
            Description = resultMessage,
            ErrorSeverity = executionResult.ErrorLevel,
            Recommendation = executionResult.RecommendationMessage,
            DocumentationLink = executionResult.DocumentationLink,
        };

        switch (executionResult.AffectedJob)
        {
            case RuleJob<IActivityModel> activityJob:
            {
                analyzerMessage.ActivityId =
                    CompositeActivityIdFactory.FromIdRef(activityJob.InspectionObject.Id);
                analyzerMessage.FilePath = activityJob.FileName;
                activityJob.UpdateAnalyzerMessage(executionResult, analyzerMessage);
                break;
            }

            case RuleJob<IVariableContainer> containerJob:
            {
                analyzerMessage.FilePath = containerJob.FileName;
                containerJob.UpdateAnalyzerMessage(executionResult, analyzerMessage);
                break;
            }

            case RuleJob<IWorkflowModel> workflowJob:
            {
                analyzerMessage.FilePath = workflowJob.FileName;
                workflowJob.UpdateAnalyzerMessage(executionResult, analyzerMessage);
                break;
            }

            case RuleJob<IProjectModel> projectJob:
            {
                // Project-level and summary rule jobs deliberately report no file path, even
                // though AnalyzeProjectDefinitionJob assigns the project file as FileName.
                analyzerMessage.FilePath = null;
                projectJob.UpdateAnalyzerMessage(executionResult, analyzerMessage);
                break;
            }

            case RuleJob<IProjectSummary> packageJob:
            {
                analyzerMessage.FilePath = null;
                packageJob.UpdateAnalyzerMessage(executionResult, analyzerMessage);
                break;
            }

            // A workflow file job adds only its file name. It gets no rule identity, and severity
            // stays as the result reported it.
            case AnalyzeWorkflowJob workflowFileJob:
            {
                analyzerMessage.FilePath = workflowFileJob.FileName;
                break;
            }
            case CounterJob<IWorkflowModel> counterJob:
            {
                counterJob.UpdateAnalyzerMessage(executionResult, analyzerMessage);
                // UpdateAnalyzerMessage has just replaced Description with the result's
                // recommendation. The original message text is therefore moved here, swapping the
                // two fields for counters.
                analyzerMessage.Recommendation = resultMessage;
                break;
            }

            case CounterJob<IActivityModel> activityCounterJob:
            {
                activityCounterJob.UpdateAnalyzerMessage(executionResult, analyzerMessage);
                analyzerMessage.Recommendation = resultMessage;
                break;
            }
        }

        return analyzerMessage;
    }

    /// <summary>
    /// The metadata message is serialized to JSON with null properties omitted and no type names
    /// embedded. If serialization throws, the error is traced and Metadata stays an empty string.
    /// Metadata id and name are filled in only when the affected job is a project-level
    /// MetadataJob.
    /// </summary>
    private static AnalyzerMetadataMessage CreateAnalyzerMetadataMessageFromResultMessage(
        MetadataMessage metadataMessage,
        ExecutionResult executionResult)
    {
        var metadataContent = string.Empty;
        try
        {
            metadataContent = Newtonsoft.Json.JsonConvert.SerializeObject(
                metadataMessage,
                new Newtonsoft.Json.JsonSerializerSettings
                {
                    NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore,
                    TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None,
                });
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }

        var analyzerMessage = new AnalyzerMetadataMessage
        {
            MetadataType = metadataMessage.MetadataType,
            Metadata = metadataContent,
        };

        if (executionResult.AffectedJob is MetadataJob<IProjectModel> job)
        {
            job.UpdateMetadataMessage(analyzerMessage);
        }

        return analyzerMessage;
    }
}

/*
 * Builds VariableReference records for arguments, local variables and global variables or
 * constants, and records each place an expression uses them. WalkContext acts as a scope stack.
 * CreateWorkflowArgumentReferences pushes the workflow arguments first. Scan is called for each
 * element: it matches that element's expressions against the references already in scope, then
 * pushes global entries not yet present, then pushes the element's own variables. Pop removes the
 * element's declared variables when the walk leaves it. Each matching identifier token in an
 * expression adds one IdentifierUsage to the reference found in scope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Shared;
using UiPath.Studio.Activities.Api.Expressions;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Contracts.Variables;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Extensions;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.JitAssemblyCompiler.GlobalVariables;


namespace UiPath.Studio.DataBaseServer.Services.Workflow;

internal sealed class VariableReferenceScanner
{
    private readonly IExpressionService _expressionService;
    private readonly IGlobalVariablesSerializer _globalVariablesSerializer;
    private readonly IDbPathService _dbPathService;

    /// <summary>
    /// Pairs of activity type name without assembly info and property display name whose
    /// expressions are not scanned. Tuple comparison is ordinal and case-sensitive.
    /// </summary>
    private static readonly (string, string)[] SkippedProperties = [
        ("UiPath.Core.Activities.InvokeCode", "Code"),
    ];

    public VariableReferenceScanner(IExpressionService expressionService, IGlobalVariablesSerializer globalVariablesSerializer, IDbPathService dbPathService)
    {
        _expressionService = expressionService;
        _globalVariablesSerializer = globalVariablesSerializer;
        _dbPathService = dbPathService;
    }

    internal void CreateWorkflowArgumentReferences(IWorkflowModel workflow, WorkflowModelWalker.WalkContext context)
    {
        // A null argument list is treated as empty.
        foreach (var argument in workflow.Arguments ?? Enumerable.Empty<IArgumentModel>())
        {
            var reference = CreateArgumentReference(argument);
            context.PushVariable(reference);
        }
    }

    internal void Pop(IWorkflowElement workflowElement, WorkflowModelWalker.WalkContext context)
    {
        if (workflowElement is not IVariableContainer container)
            return;

        foreach (var model in container.Variables)
        {
            // Only declared variables are popped. Global entries pushed in Scan are not removed
            // here.
            context.PopVariable(model);
        }
    }

    internal void Scan(IWorkflowElement workflowElement, WorkflowModelWalker.WalkContext context)
    {
        if (workflowElement is IExpressionContainer expressionContainer)
        {
            // Expressions are matched before this element's own variables are pushed, so they
            // resolve only against references already on the stack.
            ScanVariableUsages(expressionContainer, context);
        }

        if (workflowElement is not IVariableContainer container)
            return;

        // The globals file is loaded again for every variable container. An entry is pushed only
        // when its prefixed name is not yet resolvable, so the first container scanned owns the
        // global's location.
        foreach (var gv in _globalVariablesSerializer.LoadGlobalVariables(_dbPathService.ProjectFolder))
        {
            var varName = gv.Constant ? $"GlobalConstants.{gv.Name}" : $"GlobalVariables.{gv.Name}";
            if (!context.TryGetVariableReference(varName, out _))
            {
                // Globals have no variable model, so a model carrying only the prefixed display
                // name is built to reuse CreateVariableReference.
                var dummyModel = new VariableModel { DisplayName = varName };
                var reference = CreateVariableReference(dummyModel, container, context, gv.Constant ? SearchableVariableType.GlobalConstant : SearchableVariableType.GlobalVariable);
                context.PushVariable(reference);
            }
        }

        foreach (var model in container.Variables)
        {
            var reference = CreateVariableReference(model, container, context);
            context.PushVariable(reference);
        }
    }

    private VariableReference CreateArgumentReference(IArgumentModel argument)
    {
        // Arguments get a workflow-level location with no activity. VariableType is left at its
        // default.
        return new VariableReference
        {
            DisplayName = argument.DisplayName,
            Location = new WorkflowLocationReference(),
        };
    }

    private static VariableReference CreateVariableReference(IVariableModel variable, IVariableContainer activity, WorkflowModelWalker.WalkContext context, SearchableVariableType variableType = SearchableVariableType.LocalVariable)
    {
        return new VariableReference
        {
            DisplayName = variable.DisplayName,
            Location = new ActivityLocationReference
            {
                ActivityId = WorkflowModelWalker.GetNearestId(activity),
                DisplayName = activity.DisplayName,
                ParentNames = context.GetParentNames()
            },
            VariableType = variableType
        };
    }

    private void ScanExpressionForVariableUsage(IExpressionModel model, IExpressionContainer activity, WorkflowModelWalker.WalkContext context)
    {
        // Both the defined expression and the default value are scanned, and empty ones are
        // skipped.
        foreach (var exp in new[] { model.DefinedExpression, model.DefaultValue })
        {
            if (!string.IsNullOrEmpty(exp))
            {
                var activityPropPair = (activity.Type.StripAssemblyInfo(), model.DisplayName);

                // The pair does not depend on the expression, and `return` leaves the whole
                // method, so neither expression of a skipped property is scanned.
                if (SkippedProperties.Contains(activityPropPair))
                    // binding property is not marked as binding, skipping
                    return;

                // Only tokens classified as identifier references are kept. Literals and other
                // token kinds cannot match a variable.
                var identifiers = _expressionService.GetIdentifierAndLiteralList(exp, context.ExpressionLanguage)
                    .Where(t => t.TokenType == "IdentifierReference")
                    .ToList();

                for (int i = 0; i < identifiers.Count; i++)
                {
                    var isGlobalVarOrConstToken = TryParseGlobalVariableToken(identifiers, i, out var tokenStringRepresentation, out var skipAheadTokens);
                    // The loop's own increment runs after the skip. For
                    // ["GlobalVariablesNamespace", "GlobalVariables", "Counter"], i goes from 0 to
                    // 2 and then to 3, so the consumed tokens are not matched again on their own.
                    // Tokens are skipped even when the joined name is not in scope.
                    if (isGlobalVarOrConstToken) i += skipAheadTokens;

                    if (context.TryGetVariableReference(tokenStringRepresentation, out var variableReference))
                    {
                        variableReference.Usages.Add(new IdentifierUsage
                        {
                            ExpressionClip = exp,
                            DisplayName = model.DisplayName,
                            Location = new ActivityLocationReference
                            {
                                ParentNames = context.GetParentNames(),
                                ActivityId = WorkflowModelWalker.GetNearestId(activity),
                                DisplayName = activity.DisplayName,
                                LocationType = ToLocationType(model),
                            },
                        });
                    }
                }
            }
        }
    }

    private void ScanVariableUsages(IExpressionContainer activity, WorkflowModelWalker.WalkContext context)
    {
        // Each expression gets its own try block, so one that fails to tokenize is traced and the
        // rest are still scanned.
        foreach (var model in activity.GetExpressions() ?? Enumerable.Empty<IExpressionModel>())
        {
            try
            {
                ScanExpressionForVariableUsage(model, activity, context);
            }
            catch (Exception e)
            {
                e.Trace("Scan variable usage in expression");
            }
        }
    }

    private ActivityLocationType ToLocationType(IExpressionModel expressionModel)
    {
        // The argument check comes first, so a model that implements both interfaces counts as an
        // argument.
        if (expressionModel is IArgumentModel) return ActivityLocationType.Argument;
        if (expressionModel is IVariableModel) return ActivityLocationType.Variable;
        return ActivityLocationType.Property;
    }

    private static bool TryParseGlobalVariableToken(List<Token> tokens, int index, out string tokenStringRepresentation, out int skipAheadTokens)
    {
        // The bounds check guarantees two following tokens. Example: "GlobalConstantsNamespace",
        // "GlobalConstants", "Max" gives "GlobalConstants.Max" and skips 2. A namespace token with
        // fewer tokens after it falls through and is returned as it is.
        if (IsGlobalVariablesOrConstantsNamespace(tokens[index].StringRepresentation) && index < tokens.Count - 2)
        {
            tokenStringRepresentation = tokens[index + 1].StringRepresentation + "." + tokens[index + 2].StringRepresentation;
            skipAheadTokens = 2;
            return true;
        }

        // Example: "GlobalVariables", "Counter" gives "GlobalVariables.Counter" and skips 1. This
        // matches the names that Scan pushes for globals.
        if (IsGlobalVariablesOrConstants(tokens[index].StringRepresentation) && index < tokens.Count - 1)
        {
            tokenStringRepresentation = tokens[index].StringRepresentation + "." + tokens[index + 1].StringRepresentation;
            skipAheadTokens = 1;
            return true;
        }

        tokenStringRepresentation = tokens[index].StringRepresentation;
        skipAheadTokens = 0;
        return false;
    }

    private static bool IsGlobalVariablesOrConstantsNamespace(string value)
        => value == "GlobalVariablesNamespace" || value == "GlobalConstantsNamespace";

    private static bool IsGlobalVariablesOrConstants(string value)
        => value == "GlobalVariables" || value == "GlobalConstants";
}

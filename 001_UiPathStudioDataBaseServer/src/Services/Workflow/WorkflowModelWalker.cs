/*
 * Walks a workflow model tree depth-first from its root and builds one result. It records an
 * activity reference for every element reached. For activities it also records object references,
 * invoked-workflow file references and package bindings, while two scanners add variable and
 * storage references to the same result. A WalkContext carries the shared state through the
 * recursion: a visited set, a parent stack that drives parent names and positional ids, and
 * per-name stacks of variables in scope. Elements at or below a CommentOut activity still get
 * activity and object references but skip the file and package binding scans.
 */
using System.Diagnostics;
using UiPath.Shared.Workflow;
using UiPath.Studio.Activities.Api.Expressions;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Extensions;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;
using UiPath.Studio.JitAssemblyCompiler.GlobalVariables;
using UiPath.Studio.Platform.Contracts;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Models;
using UiPath.Project;
using UiPath.Studio.DataBaseServer.Shared;

namespace UiPath.Studio.DataBaseServer.Services.Workflow;

internal sealed class WorkflowModelWalker : IWorkflowModelWalker
{
    private readonly IDbPathService _dbPathService;
    private readonly VariableReferenceScanner _variableScanner;
    private readonly StorageVariableScanner _storageScanner;
    /// <summary>
    /// Matched by prefix in WalkModel, so generic or assembly-qualified type names of this activity
    /// also count as comment-outs.
    /// </summary>
    private readonly string CommentOutActivityName = "UiPath.Core.Activities.CommentOut";
    private readonly Lazy<IPlatformWrapper> _platformWrapper;

    public WorkflowModelWalker(
        IDbPathService dbPathService,
        IExpressionService expressionService,
        IGlobalVariablesSerializer globalVariablesSerializer,
        IPlatformDependentServicesFactory platformDependentServicesFactory)
    {
        _dbPathService = dbPathService;
        _variableScanner = new VariableReferenceScanner(expressionService, globalVariablesSerializer, dbPathService);
        _storageScanner = new StorageVariableScanner();
        // The platform wrapper is built on first use in GetDynamicActivityId and reused for every
        // later element.
        _platformWrapper = new Lazy<IPlatformWrapper>(platformDependentServicesFactory.CreatePlatformWrapper);
    }

    public WorkflowModelWalkerResult Walk(IWorkflowModel workflowModel)
    {
        // Falls back to Visual Basic when the model, its project or the project's language is
        // null; argument references are created before any element is walked.
        var context = new WalkContext { ExpressionLanguage = workflowModel?.Project?.ExpressionLanguage ?? ExpressionLanguage.VisualBasic.ToString() };
        _variableScanner.CreateWorkflowArgumentReferences(workflowModel, context);
        // The root starts as not disabled; a null model gives an empty result because WalkModel
        // returns at once on null.
        WalkModel(workflowModel?.Root, context, false);

        return context.Result;
    }

    /// <summary>
    /// Calling this for an element the first time fixes its positional id and advances the current
    /// parent's hit counter. ParentNames runs from the innermost parent outward, since a Stack
    /// enumerates from its top. NearestId falls back to an ancestor's id only when the element has
    /// no composite id.
    /// </summary>
    internal ActivityReference Create(IWorkflowElement workflowElement, WalkContext context)
    {
        CompositeActivityId activityId = workflowElement.GetCompositeId();
        string dynamicActivityId = GetDynamicActivityId(workflowElement);
        return new ActivityReference
        {
            Id = activityId,
            NearestId = activityId ?? GetNearestId(workflowElement),
            PositionalId = context.GetWalkPosition(workflowElement).ToString(),
            DisplayName = workflowElement.DisplayName,
            Type = workflowElement.Type,
            ClassName = workflowElement.Type.StripAssemblyInfo().StripGenericArguments(),
            ActivityTypeId = dynamicActivityId,
            ToolboxName = (workflowElement as IActivityModel)?.ToolboxName,
            ParentNames = context.Parents.Select(p => p.Parent.DisplayName).ToList(),
            SupportsSyncObjects = (workflowElement as IActivityModel)?.SupportsSyncObjects ?? false
        };
    }

    /// <summary>
    /// Yields a value only when the platform is supported, the element's type is a dynamic activity
    /// and the type-id property name is non-empty; otherwise null, including for elements that are
    /// not activities.
    /// </summary>
    private string GetDynamicActivityId(IWorkflowElement element)
    {
        if (_platformWrapper.Value?.IsSupported() != true)
        {
            return null;
        }

        bool? isDynamicActivity = _platformWrapper.Value.ActivityFactoryHelper?.IsDynamicActivity(element.Type);
        if (isDynamicActivity != true)
        {
            return null;
        }

        var activityTypeIdPropertyName = _platformWrapper.Value.ActivityFactoryHelper.GetActivityTypeIdPropertyName();
        if (string.IsNullOrEmpty(activityTypeIdPropertyName))
        {
            return null;
        }

        var activityModel = element as IActivityModel;
        return activityModel?.Properties.FirstOrDefault(p => p.DisplayName == activityTypeIdPropertyName)
            ?.DefinedExpression;
    }

    /// <summary>
    /// Prefers the element's own Id and, for activities without one, the expression of a property
    /// displayed as "Id"; null otherwise.
    /// </summary>
    internal static string GetId(IWorkflowElement element)
    {
        if (!string.IsNullOrEmpty(element.Id))
        {
            return element.Id;
        }

        if (element is IActivityModel activityModel)
        {
            return activityModel.Properties.FirstOrDefault(p => p.DisplayName == "Id")?.DefinedExpression;
        }

        return null;
    }

    /// <summary>
    /// Climbs ImmediateParent while Id is null. For example, an element with a null Id under a
    /// parent with an Id gets the parent's composite id. An empty-string Id stops the climb, as
    /// does reaching an element with no parent.
    /// </summary>
    internal static CompositeActivityId GetNearestId(IWorkflowElement workflowElement) =>
        workflowElement.Id == null && workflowElement.ImmediateParent != null
            ? GetNearestId(workflowElement.ImmediateParent)
            : workflowElement.GetCompositeId();

    /// <summary>
    /// Compared with StartsWith against the activity type, so longer type names with these prefixes
    /// also match.
    /// </summary>
    private static readonly string[] InvokerTypes =
    [
        "UiPath.Core.Activities.InvokeWorkflowFile",
        "UiPath.Core.Activities.InvokeWorkflowInteractive"
    ];

    private void ScanFileReference(IActivityModel activityModel, WalkContext context)
    {
        if (!InvokerTypes.Any(i => activityModel.Type.StartsWith(i)))
        {
            return;
        }

        // The argument is matched by its internal Name when one is available, otherwise by display
        // name; an argument without an expression produces no file reference.
        var workflowFileNameArgument = activityModel.Arguments.FirstOrDefault(i => ((i as IMemberModelInternal)?.Name ?? i.DisplayName) == "WorkflowFileName");
        if (workflowFileNameArgument?.DefinedExpression == null)
        {
            return;
        }

        var fileReference = new FileReference
        {
            Activity = Create(activityModel, context),
            ReferencedFileName = _dbPathService.GetFileIdFromExpression(workflowFileNameArgument),
            HasLiteralExpression = workflowFileNameArgument.HasLiteralExpression
        };

        context.Result.FileReferences.Add(fileReference);
    }

    private void ScanObjectReference(IActivityModel activity, WalkContext context)
    {
        if (!activity.SupportsObjectReferences)
        {
            return;
        }

        var objectReferences = activity.ObjectReferences;
        // An activity that supports object references but has none still yields one entry, under a
        // placeholder id, so it is not left out of the result.
        if (objectReferences.Count == 0)
        {
            objectReferences = new[] { "EmptyObjectReference" };
        }

        foreach (var objectReference in objectReferences)
        {
            var activityModelInternal = activity as IActivityModelInternal;
            // One reference per object id, each with its own ActivityReference; the positional id
            // is cached, so all of them share the same position.
            ObjectReference activityOrArgumentObjectReference = new()
            {
                Activity = Create(activity, context),
                ObjectId = objectReference,
                SupportedContent = activityModelInternal?.SupportedObjectBrowserContent?.ToArray(),
                HasSupportedContentValue = activityModelInternal?.HasObjectBrowserContentValue ?? false
            };

            context.Result.ObjectReferences.Add(activityOrArgumentObjectReference);
        }
    }

    private void ScanActivityReference(IWorkflowElement workflowElement, WalkContext context)
    {
        var activityReference = Create(workflowElement, context);
        context.Result.ActivityReferences.Add(activityReference);
    }

    private void WalkModel(IWorkflowElement? workflowElement, WalkContext context, bool isDisabledActivity)
    {
        // The visited set stops an element reachable along more than one path from being scanned
        // twice or recursed into endlessly.
        if (workflowElement == null || context.Visited.Contains(workflowElement))
        {
            return;
        }

        context.Visited.Add(workflowElement);

        // Recorded before this element is pushed as a parent, so its position is taken relative to
        // its own parent.
        ScanActivityReference(workflowElement, context);

        switch (workflowElement)
        {
            case IActivityModel activity:
                // we want to ignore all activities inside Comment Out
                isDisabledActivity |= activity.Type.StartsWith(CommentOutActivityName);

                ScanObjectReference(activity, context);
                if (!isDisabledActivity)
                {
                    ScanFileReference(activity, context);
                    ScanPackageBindingReference(activity, context);
                }

                break;
        }

        _variableScanner.Scan(workflowElement, context);
        _storageScanner.Scan(workflowElement, context);

        // Pushing here makes this element the parent for positions and parent names of its
        // children; the finally block undoes it even if a child walk throws.
        context.PushParent(workflowElement);
        try
        {
            foreach (var child in workflowElement.GetChildren())
            {
                WalkModel(child, context, isDisabledActivity);
            }
        }
        finally
        {
            context.PopParent();
            // Paired with the variable scan above and run only after all children have been
            // walked.
            _variableScanner.Pop(workflowElement, context);
        }
    }

    private void ScanPackageBindingReference(IActivityModel activityModel, WalkContext context)
    {
        if (activityModel.PackageBindings is null || !activityModel.PackageBindings.Any())
        {
            return;
        }

        foreach (var packageBinding in activityModel.PackageBindings)
        {
            var reference = new PackageBindingReference();
            reference.CopyFrom(packageBinding);
            var dictionary = context.Result.PackageBindingReferences;
            // The first binding seen for an Id wins; bindings with the same Id on later activities
            // are ignored.
            if (!dictionary.TryGetValue(reference.Id, out _))
            {
                dictionary[reference.Id] = reference;
            }
        }
    }

    /// <summary>
    /// Mutable state for a single Walk call; Walk creates a fresh instance each time, so no state
    /// carries over between walks.
    /// </summary>
    internal sealed class WalkContext
    {
        public string ExpressionLanguage { get; internal set; }

        private readonly Dictionary<IWorkflowElement, ActivityPositionalId> _positionMap = [];
        /// <summary>
        /// One stack per variable name, so an inner declaration shadows an outer one of the same
        /// name until it is popped.
        /// </summary>
        private readonly Dictionary<string, Stack<VariableReference>> _activeVariables = [];

        public void PushParent(IWorkflowElement workflowElement)
        {
            // Gives the element a position before it becomes a parent, because its children's
            // positions are derived from it.
            GetWalkPosition(workflowElement);
            Parents.Push(
                new WalkPosition
                {
                    Parent = workflowElement,
                });
        }

        public void PushVariable(VariableReference variable)
        {
            // Every pushed variable stays in the result even after it is popped out of scope.
            Result.VariableReferences.Add(variable);
            if (!_activeVariables.TryGetValue(variable.DisplayName, out var stack))
            {
                stack = new Stack<VariableReference>();
                _activeVariables[variable.DisplayName] = stack;
            }

            stack.Push(variable);
        }

        /// <summary>
        /// A name that was never pushed is ignored; popping an already empty stack logs an error
        /// instead of throwing.
        /// </summary>
        public void PopVariable(IVariableModel variable)
        {
            if (_activeVariables.TryGetValue(variable.DisplayName, out var stack))
            {
                if (stack.Count == 0)
                {
                    Trace.TraceError("Empty stack: Invalid variable reference pop " + variable.DisplayName);
                    return;
                }

                stack.Pop();
            }
        }

        /// <summary>
        /// Looks up the plain name first, then with the GlobalVariables. prefix, then with the
        /// GlobalConstants. prefix. For example, with only "GlobalVariables.x" in scope, "x"
        /// resolves to that entry.
        /// </summary>
        public bool TryGetVariableReference(string variableName, out VariableReference variableReference)
        {
            variableReference = null;
            Stack<VariableReference> stack = null;

            if (_activeVariables.TryGetValue(variableName, out stack) && stack.Count != 0)
            {
                variableReference = stack.Peek();
            }
            else if (_activeVariables.TryGetValue("GlobalVariables." + variableName, out stack) && stack.Count != 0)
            {
                variableReference = stack.Peek();
            }
            else if (_activeVariables.TryGetValue("GlobalConstants." + variableName, out stack) && stack.Count != 0)
            {
                variableReference = stack.Peek();
            }

            return variableReference != null;
        }

        public Stack<WalkPosition> Parents { get; set; } = new();

        public WorkflowModelWalkerResult Result { get; set; } = new();

        public HashSet<IWorkflowElement> Visited { get; set; } = new();

        public void PopParent()
        {
            Parents.Pop();
        }

        /// <summary>
        /// Positions are memoized per element. The root, or any element positioned with no parent
        /// on the stack, gets RootId. Otherwise the parent's position is combined with the parent's
        /// hit index, so the first three children positioned under one parent use indexes 0, 1 and
        /// 2.
        /// </summary>
        public ActivityPositionalId GetWalkPosition(IWorkflowElement workflowElement)
        {
            if (!_positionMap.TryGetValue(workflowElement, out var position))
            {
                if (Parents.Count > 0)
                {
                    WalkPosition parent = Parents.Peek();
                    position = GetWalkPosition(parent.Parent) + parent.WalkHitIndex;
                    parent.WalkHitIndex++;
                }
                else
                {
                    position = ActivityPositionalId.RootId;
                }

                _positionMap[workflowElement] = position;
            }

            return position;
        }

        internal List<string> GetParentNames() => Parents.Select(p => p.Parent.DisplayName).ToList();
    }

    internal sealed class WalkPosition
    {
        public IWorkflowElement Parent { get; set; }
        /// <summary>
        /// Counts the children positioned so far under this parent and is advanced by
        /// GetWalkPosition.
        /// </summary>
        public int WalkHitIndex { get; set; }
    }
}

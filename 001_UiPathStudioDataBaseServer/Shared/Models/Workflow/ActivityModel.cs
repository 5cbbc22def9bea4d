/*
 * Holds one parsed activity as plain data: its identity, scope context, parents, members,
 * children, and object browser, sync and binding flags. GetChildren gives tree walks the Children
 * collection, while FlowchartModel overrides it to walk its nodes instead. GetExpressions gathers
 * the members that carry expressions.
 */
using UiPath.Studio.Activities.Api.PackageBindings;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;
using UiPath.Studio.ObjectBrowser.Core.Enums;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>An activity of a parsed workflow. Its children are walked in the order of <see cref="GetChildren"/>.</summary>
public class ActivityModel : IActivityModel, IActivityModelInternal, IExpressionContainer
{
    public string Id { get; set; }

    public string Type { get; set; }

    public string DisplayName { get; set; }

    public string ToolboxName { get; set; }

    public string UiPathActivityTypeId { get; set; }

    public IActivityContext Context { get; set; }

    public IActivityModel Parent { get; set; }

    /// <summary>
    /// This is typed as any workflow element, so unlike Parent it can hold an element that is not
    /// an activity.
    /// </summary>
    public IWorkflowElement ImmediateParent { get; set; }

    public IReadOnlyCollection<IArgumentModel> Arguments { get; set; } = [];

    public IReadOnlyCollection<IPropertyModel> Properties { get; set; } = [];

    public IReadOnlyCollection<IVariableModel> Variables { get; set; } = [];

    public IReadOnlyCollection<IArgumentModel> DelegateArguments { get; set; } = [];

    public IReadOnlyCollection<IArgumentModel> InternalArguments { get; set; } = [];

    public IReadOnlyCollection<IPropertyModel> InternalProperties { get; set; } = [];

    public IReadOnlyCollection<IActivityModel> Children { get; set; } = [];

    public bool SupportsObjectReferences { get; set; }

    public IReadOnlyCollection<string> ObjectReferences { get; set; } = [];

    public IEnumerable<ObjectBrowserContentType> SupportedObjectBrowserContent { get; set; }

    public bool HasObjectBrowserContentValue { get; set; }

    public bool SupportsSyncObjects { get; set; }

    public IEnumerable<PackageBindingModel> PackageBindings { get; set; }

    /// <summary>
    /// A null Children reads as empty, so walkers need no null check; the method is virtual so that
    /// subclasses can choose what counts as a child.
    /// </summary>
    public virtual IEnumerable<IWorkflowElement> GetChildren() => Children ?? [];

    /// <summary>
    /// Concatenates Arguments, Properties and Variables in that order, skips a null collection, and
    /// keeps only members that are IExpressionModel; delegate and internal members are left out.
    /// </summary>
    public IEnumerable<IExpressionModel> GetExpressions()
        => new IEnumerable<IMemberModel>[] { Arguments, Properties, Variables }
            .Where(m => m != null)
            .SelectMany(m => m)
            .OfType<IExpressionModel>();
}

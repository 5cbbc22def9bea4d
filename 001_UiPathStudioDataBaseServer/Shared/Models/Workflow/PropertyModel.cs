using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

/// <summary>An activity property; an expandable one holds its own properties and arguments.</summary>
public class PropertyModel : MemberModel, IPropertyModel
{
    public IReadOnlyCollection<IPropertyModel> Properties { get; set; } = [];

    public IReadOnlyCollection<IArgumentModel> Arguments { get; set; } = [];

    public IReadOnlyCollection<IPropertyModel> InternalProperties { get; set; } = [];

    public IReadOnlyCollection<IArgumentModel> InternalArguments { get; set; } = [];
}

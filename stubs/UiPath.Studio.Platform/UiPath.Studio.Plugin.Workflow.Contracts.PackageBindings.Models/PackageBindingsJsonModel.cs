// Stand-in for the designer's workflow plug-in contracts (UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings.Models).
namespace UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings.Models;

/// <summary>A package's description of the bindable properties of one activity.</summary>
public class PackageBindingsJsonModel
{
    /// <summary>The kind of resource bound, e.g. "Connection".</summary>
    public string Resource { get; set; }

    public string ActivityId { get; set; }

    /// <summary>The bindable properties, by key.</summary>
    public IDictionary<string, PackageBindingPropertyJsonModel> Value { get; set; }
}

public class PackageBindingPropertyJsonModel
{
    public string DefaultValue { get; set; }

    public bool IsExpression { get; set; }

    public string DisplayName { get; set; }

    public string Description { get; set; }
}

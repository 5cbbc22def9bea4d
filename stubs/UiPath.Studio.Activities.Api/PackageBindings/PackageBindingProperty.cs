// Stand-in for the activities SDK's package bindings: one property of a binding, as written in the activity.
namespace UiPath.Studio.Activities.Api.PackageBindings;

public sealed class PackageBindingProperty
{
    public string Name { get; set; }

    public string Value { get; set; }

    public bool IsArgument { get; set; }

    public bool IsExpression { get; set; }

    public string MappedPropertyName { get; set; }

    public string DisplayName { get; set; }

    public string Description { get; set; }
}

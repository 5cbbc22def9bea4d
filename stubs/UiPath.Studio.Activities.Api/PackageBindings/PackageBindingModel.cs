// Stand-in for the activities SDK's package bindings: the resources (assets, queues, buckets, ...) an activity binds to.
namespace UiPath.Studio.Activities.Api.PackageBindings;

public sealed class PackageBindingModel
{
    public string ActivityDisplayName { get; set; }

    public string ActivityId { get; set; }

    public string BindingType { get; set; }

    public IList<PackageBindingProperty> Properties { get; set; } = new List<PackageBindingProperty>();

    public IList<PackageBindingProperty> MetadataV2 { get; set; } = new List<PackageBindingProperty>();

    public PackageBindingProperty Key { get; set; }

    public PackageBindingProperty Description { get; set; }
}

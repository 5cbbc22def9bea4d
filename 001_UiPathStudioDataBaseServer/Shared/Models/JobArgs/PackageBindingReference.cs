/*
 * A package binding flattened from a PackageBindingModel: CopyFrom copies its fields, copies both
 * property lists into new lists, and derives Id.
 */
using UiPath.Studio.Activities.Api.PackageBindings;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>A package binding an activity declares, keyed by binding type and key.</summary>
public sealed class PackageBindingReference
{
    public string Id { get; set; }

    public string ActivityDisplayName { get; set; }

    public string ActivityId { get; set; }

    public string BindingType { get; set; }

    public List<PackageBindingProperty> Properties { get; set; } = new();

    public List<PackageBindingProperty> MetadataV2 { get; set; } = new();

    public PackageBindingProperty Key { get; set; }

    public PackageBindingProperty Description { get; set; }

    public void CopyFrom(PackageBindingModel model)
    {
        ActivityDisplayName = model.ActivityDisplayName;
        ActivityId = model.ActivityId;
        BindingType = model.BindingType;
        // After CopyFrom, a null source list becomes an empty list rather than null.
        Properties = model.Properties?.ToList() ?? new();
        MetadataV2 = model.MetadataV2?.ToList() ?? new();
        Key = model.Key;
        Description = model.Description;
        // Id joins binding type, key value and activity id with dots: type Queue, key Q1 and
        // activity a7 give Queue.Q1.a7, and a null key gives Queue..a7.
        Id = $"{BindingType}.{Key?.Value}.{ActivityId}";
    }
}

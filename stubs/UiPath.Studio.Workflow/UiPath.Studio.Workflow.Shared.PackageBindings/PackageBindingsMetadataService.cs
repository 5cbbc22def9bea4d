// Stand-in for the designer's package-bindings metadata service (UiPath.Studio.Workflow.Shared.PackageBindings).
// Only the designer holds bindings metadata in memory; here there is none, so readers fall back to the
// project's metadata file.
using UiPath.StudioWeb.StudioCommon.Bindings;

namespace UiPath.Studio.Workflow.Shared.PackageBindings;

public interface IPackageBindingsMetadataService
{
    ActivityPackageBindings Items { get; }
}

public sealed class PackageBindingsMetadataService : IPackageBindingsMetadataService
{
    public ActivityPackageBindings Items => null;
}

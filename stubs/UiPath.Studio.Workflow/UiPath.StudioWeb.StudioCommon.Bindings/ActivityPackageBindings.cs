// Stand-in for the package-bindings metadata file (UiPath.StudioWeb.StudioCommon.Bindings): the binding
// definitions of each activity type, by the type's full name.
using System.Text.Json;

using UiPath.StudioWeb.StudioCommon.Bindings.Json;

namespace UiPath.StudioWeb.StudioCommon.Bindings;

public sealed class ActivityPackageBindings
{
    public Dictionary<string, List<BindingDef>> ActivityBindings { get; set; } = new();

    public static ActivityPackageBindings Deserialize(Stream stream)
        => JsonSerializer.Deserialize<ActivityPackageBindings>(stream, ActivityPackageBindingsJson.Options);
}

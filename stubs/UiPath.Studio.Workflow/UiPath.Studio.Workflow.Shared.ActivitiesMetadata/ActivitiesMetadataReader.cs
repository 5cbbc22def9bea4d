// Stand-in for the designer's activity metadata reader (UiPath.Studio.Workflow.Shared.ActivitiesMetadata): an
// activity package declares its activities in an embedded JSON resource named "*ActivitiesMetadata.json".
using System.Reflection;
using System.Text.Json;

namespace UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

public interface IActivitiesMetadataReader
{
    /// <summary>The assembly's activity metadata; null when it declares none.</summary>
    ActivitiesAssemblyInformation ParseActivityMetadata(Assembly assembly);
}

public sealed class ActivitiesMetadataReader : IActivitiesMetadataReader
{
    private static readonly JsonSerializerOptions Options = new() { PropertyNameCaseInsensitive = true };

    public static ActivitiesAssemblyInformation ParseActivityMetadataJson(Assembly assembly) => new ActivitiesMetadataReader().ParseActivityMetadata(assembly);

    public ActivitiesAssemblyInformation ParseActivityMetadata(Assembly assembly)
    {
        var name = assembly.GetManifestResourceNames()
            .FirstOrDefault(n => n.EndsWith("ActivitiesMetadata.json", StringComparison.OrdinalIgnoreCase));
        if (name == null)
            return null;
        using var stream = assembly.GetManifestResourceStream(name);
        return JsonSerializer.Deserialize<ActivitiesAssemblyInformation>(stream, Options);
    }
}

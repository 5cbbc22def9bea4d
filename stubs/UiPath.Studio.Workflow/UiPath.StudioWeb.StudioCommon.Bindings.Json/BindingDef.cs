// Stand-in for the package-bindings definitions (UiPath.StudioWeb.StudioCommon.Bindings.Json): what resource an
// activity binds to and which of its properties give the binding's key and values.
using System.Text.Json;

namespace UiPath.StudioWeb.StudioCommon.Bindings.Json;

public sealed class BindingDef
{
    public string Type { get; set; }

    /// <summary>The activity property whose value (a JSON binding definition) is merged over this one.</summary>
    public string FromInstanceProperty { get; set; }

    public bool? PublishNullValues { get; set; }

    public ValueDef Key { get; set; }

    public ValueDef Description { get; set; }

    public Dictionary<string, ValueDef> Values { get; set; }

    public Dictionary<string, ValueDef> Arguments { get; set; }

    public List<BindingDef> SubBindings { get; set; }

    /// <summary>This definition with the members the JSON text sets taken from it.</summary>
    public BindingDef LoadAndMergeFrom(string json)
    {
        var other = JsonSerializer.Deserialize<BindingDef>(json.Trim('"').Replace("\"\"", "\""), ActivityPackageBindingsJson.Options);
        return new BindingDef
        {
            Type = other.Type ?? Type,
            FromInstanceProperty = FromInstanceProperty,
            PublishNullValues = other.PublishNullValues ?? PublishNullValues,
            Key = other.Key ?? Key,
            Description = other.Description ?? Description,
            Values = other.Values ?? Values,
            Arguments = other.Arguments ?? Arguments,
            SubBindings = other.SubBindings ?? SubBindings,
        };
    }
}

/// <summary>Where a binding value comes from: written as is, or read from the activity property it names.</summary>
public enum ValueSource
{
    Property,
    Literal,
}

public sealed class ValueDef
{
    public ValueSource ValueSource { get; set; }

    public string Value { get; set; }
}

public static class ActivityPackageBindingsJson
{
    public static readonly JsonSerializerOptions Options = new()
    {
        PropertyNameCaseInsensitive = true,
        Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() },
    };
}

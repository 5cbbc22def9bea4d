using UiPath.Studio.Contracts.Variables;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class VariableReference
{
    public string Id
    {
        get => GetId(Location, DisplayName);
        set { }
    }

    public string DisplayName { get; set; }

    public LocationReference Location { get; set; }

    public SearchableVariableType VariableType { get; set; }

    public List<IdentifierUsage> Usages { get; set; } = new();

    /// <summary>The id of a variable: its declaring activity's id (or "workflow") and its name; with no location, the end every id of that name shares.</summary>
    public static string GetId(LocationReference location, string name)
    {
        var scope = location == null ? "" : (location as ActivityLocationReference)?.ActivityId?.ToString() ?? "workflow";
        return $"{scope}/{name}";
    }
}

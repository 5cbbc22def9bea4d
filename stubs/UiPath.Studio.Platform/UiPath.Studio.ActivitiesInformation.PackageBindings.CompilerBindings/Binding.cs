// Stand-in for the designer's activities-information library (UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings).
namespace UiPath.Studio.ActivitiesInformation.PackageBindings.CompilerBindings;

/// <summary>One binding of a workflow as the bindings file holds it (a JSON object with these property names).</summary>
public class Binding
{
    /// <summary>"Connection" or "Resource".</summary>
    public string Type { get; set; }

    public string ActivityId { get; set; }

    public string Key { get; set; }

    public string DefaultValue { get; set; }

    public bool IsExpression { get; set; }

    public string DisplayName { get; set; }

    public string Description { get; set; }
}

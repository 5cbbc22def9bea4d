namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>An expression that names a variable or argument.</summary>
public sealed class IdentifierUsage
{
    public string ExpressionClip { get; set; }

    public string DisplayName { get; set; }

    public ActivityLocationReference Location { get; set; }
}

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;

/// <summary>A member's own name, where the display name shown to the user differs from it.</summary>
public interface IMemberModelInternal
{
    string Name { get; }

    string DisplayName { get; }

    string DefinedExpression { get; }
}

/*
 * A trigger model that holds a trigger id and a display name, set by the two-argument constructor
 * or through the properties.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class LocalTriggerModel
{
    public LocalTriggerModel()
    {
    }

    public LocalTriggerModel(string triggerId, string displayName)
    {
        TriggerId = triggerId;
        DisplayName = displayName;
    }

    public string TriggerId { get; set; }

    public string DisplayName { get; set; }
}

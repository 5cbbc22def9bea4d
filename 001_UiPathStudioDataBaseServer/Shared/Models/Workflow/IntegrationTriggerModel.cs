/*
 * A trigger model that holds only a display name, set through the constructor or the property.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class IntegrationTriggerModel
{
    public IntegrationTriggerModel()
    {
    }

    public IntegrationTriggerModel(string displayName) => DisplayName = displayName;

    public string DisplayName { get; set; }
}

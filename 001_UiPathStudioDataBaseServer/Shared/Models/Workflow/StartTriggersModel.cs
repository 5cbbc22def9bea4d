/*
 * Holds only a display name, set through the constructor or the property.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow;

public class StartTriggersModel
{
    public StartTriggersModel()
    {
    }

    public StartTriggersModel(string displayName) => DisplayName = displayName;

    public string DisplayName { get; set; }
}

namespace UiPath.Studio.DataBaseServer.Shared.Parser;

/// <summary>Gives each parsed workflow element its id.</summary>
public interface IWorkflowParserIdBehavior
{
    /// <summary>The id of a loaded activity, flow node or state; null when it has none.</summary>
    string GetElementId(object element);
}

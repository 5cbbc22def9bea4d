namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

/// <summary>What a query needs brought up to date before it runs.</summary>
public enum UpdateRequiredType
{
    None,
    Parse,
    Hash,
}

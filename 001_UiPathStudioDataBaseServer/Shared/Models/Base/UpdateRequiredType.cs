namespace UiPath.Studio.DataBaseServer.Shared.Models.Base;

/// <summary>What a query needs brought up to date before it runs.</summary>
public enum UpdateRequiredType
{
    None,
    Parse,
    Hash,
}

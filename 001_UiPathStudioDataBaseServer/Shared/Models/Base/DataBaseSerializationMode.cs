namespace UiPath.Studio.DataBaseServer.Shared.Models.Base;

/// <summary>How the server hands partial results to the client.</summary>
public enum DataBaseSerializationMode
{
    None,
    Binary,
    Json,
}

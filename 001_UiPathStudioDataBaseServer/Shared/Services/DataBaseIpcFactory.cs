namespace UiPath.Studio.DataBaseServer.Shared.Services;

/// <summary>Names of the server's endpoints: the first keeps the given name, the n-th gets "-n".</summary>
public static class DataBaseIpcFactory
{
    public static string FormatEndpoint(string endpoint, uint index) => index < 2 ? endpoint : $"{endpoint}-{index}";
}

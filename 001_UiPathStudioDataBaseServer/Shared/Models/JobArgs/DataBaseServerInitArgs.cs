namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>The project the server opens, and the activity assemblies whose metadata it loads.</summary>
public sealed class DataBaseServerInitArgs
{
    public string ProjectFolder { get; set; }

    public string UiCultureName { get; set; }

    public string[] Assemblies { get; set; } = [];

    public bool RegisterMetadata { get; set; }
}

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>The workflows a parse or query job is about; the base of every query's arguments.</summary>
public class DataBaseParseArgs
{
    public IReadOnlyCollection<string> Workflows { get; set; } = new List<string>();
}

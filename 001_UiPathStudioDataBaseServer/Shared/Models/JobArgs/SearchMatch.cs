namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>One place where a search text was found.</summary>
public class SearchMatch
{
    public double FuzzyIndex { get; set; }

    public string Name { get; set; }

    public string InternalName { get; set; }

    public string MatchedContent { get; set; }

    public string SearchTag { get; set; }
}

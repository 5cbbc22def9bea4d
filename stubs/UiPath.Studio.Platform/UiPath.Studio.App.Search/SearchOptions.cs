// Stand-in for the platform's text search (UiPath.Studio.App.Search).
namespace UiPath.Studio.App.Search;

/// <summary>How a search text is matched.</summary>
public sealed class SearchOptions
{
    public bool MatchCase { get; set; }

    public bool MatchWholeWord { get; set; }
}

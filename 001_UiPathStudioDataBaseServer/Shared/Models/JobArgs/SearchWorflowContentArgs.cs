using UiPath.Studio.App.Search;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class SearchWorflowContentArgs : DataBaseParseArgs
{
    public string SearchString { get; set; }

    /// <summary>What to look in: InArgument, OutArgument, InOutArgument, Property, PropertyArgument, Variable, DesignerActivity, Activity, Import.</summary>
    public HashSet<string> SearchTags { get; set; }

    public SearchOptions SearchOptions { get; set; }
}

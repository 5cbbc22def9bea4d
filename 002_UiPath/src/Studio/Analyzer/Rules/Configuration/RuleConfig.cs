namespace UiPath.Studio.Analyzer.Rules.Configuration;

/// <summary>
/// <para>
/// Change Log:
/// version missing - without versioning
/// version 1 - Before Studio release 20.4
/// version 2 - From 20.4 Removed options to edit the rule description:  "Description" and "Recommendation"
/// </para>
/// </summary>
public sealed class RuleConfig
{
    public const int CurrentVersion = Release_20_4;
    public const int Release_20_4 = 2;
    
    /// <summary>
    /// Can be use to migrate to a new configuration format.
    /// </summary>
    public int Version { get; set; }

    /// <summary>
    /// List of rule entries
    /// Rules are evaluated when executing the analysis.
    /// </summary>
    public List<RuleEntry> Rules { get; set; } = new();

    /// <summary>
    /// List of counter entries
    /// Counters are used in the analysis to count statistics.
    /// </summary>
    public List<CounterEntry> Counters { get; set; } = new();
}

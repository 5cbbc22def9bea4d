// Stand-in for the analyzer's rule settings entries (UiPath.Analyzer.Shared) that the client reads and edits.
using System.Diagnostics;

namespace UiPath.Analyzer.Shared;

/// <summary>One rule or counter as the client shows it: its defaults and the user's choices.</summary>
public class ConfigurationEntry
{
    private TraceLevel? _errorLevel;

    public string Id { get; set; }
    public string Description { get; set; }
    /// <summary>The user's level; null when the default applies.</summary>
    public TraceLevel? ErrorLevel
    {
        get => _errorLevel;
        set => SetErrorLevel(value, ref _errorLevel);
    }
    public TraceLevel DefaultErrorLevel { get; set; }
    public TraceLevel ResolvedErrorLevel => ErrorLevel ?? DefaultErrorLevel;
    /// <summary>The user's choice; null when the default applies.</summary>
    public bool? IsEnabled { get; set; }
    public bool DefaultIsEnabled { get; set; }
    public List<ConfigurationParameter> Parameters { get; set; } = new();
    public string Recommendation { get; set; }
    public string DocumentationLink { get; set; }
    public string Scope { get; set; }
    public bool IsRule { get; set; }

    public static void SetErrorLevel(TraceLevel? value, ref TraceLevel? errorLevel) => errorLevel = value;
}

public class ConfigurationParameter
{
    public string Key { get; set; }
    public string LocalizedName { get; set; }
    public string UserValue { get; set; }
    public string DefaultValue { get; set; }
    public string ConstraintRegex { get; set; }
}

/// <summary>A stored rule setting that a governance policy may override.</summary>
public interface IRuleEntry
{
    string RuleId { get; }
    bool? IsEnabled { get; set; }
    TraceLevel? ErrorLevel { get; set; }
}

/// <summary>A stored counter setting that a governance policy may override.</summary>
public interface ICounterEntry
{
    string CounterId { get; }
    bool? IsEnabled { get; set; }
}

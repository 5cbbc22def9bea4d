using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.Analyzer.Shared;

namespace UiPath.Studio.Analyzer.Rules.Configuration;

/// <summary>
/// Responsible to enable / disable rules.
/// </summary>
[Serializable]
public sealed class RuleEntry : IRuleEntry
{
    private TraceLevel? _errorLevel;
    
    public string? RuleId { get; set; }

    /// <inheritdoc cref="ConfigurationEntry.IsEnabled"/>
    public bool? IsEnabled { get; set; }

    /// <inheritdoc cref="ConfigurationEntry.DefaultIsEnabled"/> 
    public bool DefaultIsEnabled { get; set; }

    /// <summary>
    /// Hack the configuration logic to behave
    /// That the errorLevel is null by default
    /// And the defaultLevel is resolved from the code
    /// </summary>
    [SuppressMessage("ReSharper", "AutoPropertyCanBeMadeGetOnly.Local")]
    [JsonConverter(typeof(StringEnumConverter))]
    public TraceLevel? ErrorLevel
    {
        get => _errorLevel;

        set =>
            ConfigurationEntry.SetErrorLevel(value, ref _errorLevel);
    }
    
    [JsonConverter(typeof(StringEnumConverter))]
    public TraceLevel DefaultErrorLevel { get; set; }

    /// <summary>
    /// Resolved to the error level or the default error level
    /// </summary>
    [JsonIgnore] public TraceLevel ResolvedErrorLevel => ErrorLevel ?? DefaultErrorLevel;
    
    /// <summary>
    /// Renamed into ErrorLevel but kept for backward compatibility
    /// </summary>
    [JsonIgnore]
    [JsonConverter(typeof(StringEnumConverter))]
    [Obsolete("Please use ErrorLevel")]
    public TraceLevel DefaultAction 
    {
        get => ResolvedErrorLevel;
        set => ErrorLevel = value;
    }

    [JsonProperty("DefaultAction")]
    private TraceLevel DefaultActionJsonSetter 
    {
        set => ErrorLevel = value;
    }

    // NB: don't remove, because a lot of legacy files have these fields!
    // We can drop the extra info fields at any time
    // Description / Recommendation are needed in the any case in counters becauses they are a must.
    // See: /BackCompatibilityTests/ReferenceRuleConfigs/*/RuleConfig.json
    // See: /BackCompatibilityTests/BinRuleConfigs/*/RuleConfig.json

    // Don't write out extra information, only describe what is used in a limited case.
    // Extra information is read out from the Rules themselves.
    [JsonIgnore] public string? Description { get; set; }

    [JsonIgnore] public string? Scope { get; set; }
    
    // Not present in legacy file versions, but it should be
    [JsonIgnore] public string? Recommendation { get; set; }
    
    [JsonIgnore] public bool NotImplemented { get; set; }

    [JsonIgnore] public string? DocumentationLink { get; set; }
    
    public List<ParameterEntry> Parameters { get; set; } = new();
}

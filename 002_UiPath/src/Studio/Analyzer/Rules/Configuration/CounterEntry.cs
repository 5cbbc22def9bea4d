/*
 * Counter configuration entry in which id, the optional enabled override, its default and
 * parameters go through JSON. Description, Scope, NotImplemented and DocumentationLink are
 * JsonIgnore, so Newtonsoft neither reads nor writes them.
 */
using Newtonsoft.Json;
using UiPath.Analyzer.Shared;

namespace UiPath.Studio.Analyzer.Rules.Configuration;

[Serializable]
public sealed class CounterEntry : ICounterEntry
{
    public string? CounterId { get; set; }

    public bool? IsEnabled { get; set; }

    public bool DefaultIsEnabled { get; set; }

    // we don't write this
    // but we accept the legacy file parsing 
    [JsonIgnore] public string? Description { get; set; }

    [JsonIgnore] public string? Scope { get; set; }

    [JsonIgnore] public bool NotImplemented { get; set; }

    [JsonIgnore] public string? DocumentationLink { get; set; }

    public List<ParameterEntry> Parameters { get; set; } = new();
}

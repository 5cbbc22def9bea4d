// Stand-in for the analyzer's rule registry (UiPath.Analyzer.Shared.Service): the service rule packages add
// their rules, counters and metadata to, and the lookup of the scopes a profile runs.
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Analyzer.Shared.Service;

public abstract class AnalyzerConfigurationService : IAnalyzerConfigurationService
{
    private readonly List<Rule> _rules = new();
    private readonly List<Counter> _counters = new();
    private readonly List<Metadata> _metadata = new();

    public string ActiveProfile { get; set; }

    public virtual bool HasFeature(string name) => false;

    public void AddRule<T>(Rule<T> rule) where T : IInspectionObject => _rules.Add(rule);

    public void AddCounter<T>(Counter<T> counter) where T : IInspectionObject => _counters.Add(counter);

    public void AddMetadata<T>(Metadata<T> metadata) where T : IInspectionObject => _metadata.Add(metadata);

    public IReadOnlyCollection<Rule> GetRules() => _rules.ToList();

    public IReadOnlyCollection<Rule<T>> GetRules<T>() where T : IInspectionObject => _rules.OfType<Rule<T>>().ToList();

    public IReadOnlyCollection<Counter> GetCounters() => _counters.ToList();

    public IReadOnlyCollection<Counter<T>> GetCounters<T>() where T : IInspectionObject => _counters.OfType<Counter<T>>().ToList();

    public IReadOnlyCollection<Metadata> GetMetadata() => _metadata.ToList();

    public IReadOnlyCollection<Metadata<T>> GetMetadata<T>() where T : IInspectionObject => _metadata.OfType<Metadata<T>>().ToList();
}

public static class AnalyzerService
{
    /// <summary>The scope a profile's rules declare: "Development" runs the rules of scope "DevelopmentRule".</summary>
    public static List<string> GetApplicableRuleFilters(string profileKey) => new() { profileKey + "Rule" };
}

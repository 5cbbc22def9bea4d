// Stand-in for the analyzer's governance policies (UiPath.Analyzer.Shared.Governance): the rule settings an
// organisation imposes, and the filter that applies them to the stored settings.
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.Analyzer.Shared.Governance.Models;

namespace UiPath.Analyzer.Shared.Governance.Models
{
    public class GovernanceAnalyzerConfig
    {
        public GovernanceRulesConfig EmbeddedRulesConfig { get; set; }
    }

    public class GovernanceRulesConfig
    {
        public List<GovernanceRuleEntry> Rules { get; set; } = new();
        public List<GovernanceCounterEntry> Counters { get; set; } = new();
    }

    public class GovernanceRuleEntry
    {
        public string Id { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public TraceLevel ErrorLevel { get; set; }
        public bool IsEnabled { get; set; }
        public List<GovernanceParameterEntry> Parameters { get; set; } = new();
    }

    public class GovernanceCounterEntry
    {
        public string Id { get; set; }
        public bool IsEnabled { get; set; }
        public List<GovernanceParameterEntry> Parameters { get; set; } = new();
    }

    public class GovernanceParameterEntry
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}

namespace UiPath.Analyzer.Shared.Governance.Services
{
    public interface IAnalyzerGovernanceFilterService
    {
        void Accept(IRuleEntry ruleEntry);
        void Accept(ICounterEntry counterEntry);
    }

    /// <summary>Imposes a policy's choices on stored settings; with no policy it changes nothing.</summary>
    public sealed class AnalyzerGovernanceFilterService : IAnalyzerGovernanceFilterService
    {
        private readonly GovernanceRulesConfig _rulesConfig;

        public AnalyzerGovernanceFilterService(GovernanceRulesConfig rulesConfig) => _rulesConfig = rulesConfig;

        public void Accept(IRuleEntry ruleEntry)
        {
            var policy = _rulesConfig?.Rules.FirstOrDefault(r => string.Equals(r.Id, ruleEntry.RuleId, StringComparison.OrdinalIgnoreCase));
            if (policy == null)
                return;
            ruleEntry.IsEnabled = policy.IsEnabled;
            ruleEntry.ErrorLevel = policy.ErrorLevel;
        }

        public void Accept(ICounterEntry counterEntry)
        {
            var policy = _rulesConfig?.Counters.FirstOrDefault(c => string.Equals(c.Id, counterEntry.CounterId, StringComparison.OrdinalIgnoreCase));
            if (policy != null)
                counterEntry.IsEnabled = policy.IsEnabled;
        }
    }
}

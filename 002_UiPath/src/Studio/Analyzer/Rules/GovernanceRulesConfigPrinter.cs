/*
 * Builds the analyzer rules and counters configuration as a JSON string in the shape governance
 * accepts. PrintAll reads a configuration file through the file loader and returns null when there
 * is none, which the caller takes as the cue to fall back to PrintAsync. PrintAsync instead loads
 * the configuration for a profile through the rule configuration service and splits its entries
 * into rules and counters by the IsRule flag. Both paths map their entries to governance rule and
 * counter entries and pass them to one serializer, so the output shape is the same either way.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Governance.Models;
using UiPath.Analyzer.Shared.Service;
using UiPath.Studio.Analyzer.Rules.Configuration;

namespace UiPath.Studio.Analyzer.Rules
{
    /// <summary>
    /// Constructs a JSON of the rules configuration with the format accepted in governance
    /// </summary>
    internal sealed class GovernanceRulesConfigPrinter
    {
        private readonly IRuleConfigurationService _ruleConfigurationService;
        private readonly IConfigurationFileLoader _configurationFileLoader;

        public GovernanceRulesConfigPrinter(IRuleConfigurationService ruleConfigurationService, IConfigurationFileLoader configurationFileLoader)
        {
            _ruleConfigurationService = ruleConfigurationService;
            _configurationFileLoader = configurationFileLoader;
        }

        public string? PrintAll()
        {
            var config = _configurationFileLoader.LoadConfiguration();
            if (config is null)
            {
                return null;
            }

            var rules = config.Rules.Select(ConvertToGovernanceRuleEntry);
            var counters = config.Counters.Select(ConvertToGovernanceCounterEntry);

            return GenerateGovernanceAnalyzerConfigJson(rules, counters);
        }

        public async Task<string> PrintAsync(string profileKey)
        {
            // Filters derived from the profile key are applied before that profile's configuration
            // is loaded.
            _ruleConfigurationService.SetRulesFilters(null, AnalyzerService.GetApplicableRuleFilters(profileKey));
            await _ruleConfigurationService.LoadConfiguration(profileKey);
            var allEntries = _ruleConfigurationService.GetEntries();
            // Both queries read allEntries separately and stay lazy until the serializer step
            // enumerates them.
            var rules = allEntries.Where(o => o.IsRule).Select(o => ConvertToGovernanceRuleEntry(o));
            var counters = allEntries.Where(o => !o.IsRule).Select(o => ConvertToGovernanceCounterEntry(o));

            return GenerateGovernanceAnalyzerConfigJson(rules, counters);
        }

        private static string GenerateGovernanceAnalyzerConfigJson(IEnumerable<GovernanceRuleEntry> rules, IEnumerable<GovernanceCounterEntry> counters)
        {
            var config = new GovernanceAnalyzerConfig { EmbeddedRulesConfig = new GovernanceRulesConfig() };
            var rulesConfig = config.EmbeddedRulesConfig;
            // The rule and counter queries passed in are deferred, so their conversions actually
            // run here, when AddRange enumerates them.
            rulesConfig.Rules.AddRange(rules);
            rulesConfig.Counters.AddRange(counters);
            
            // Json.NET default settings are used, so the string has no indentation.
            return JsonConvert.SerializeObject(config);
        }

        /// <summary>
        /// A null IsEnabled falls back to the default; for example, IsEnabled null with
        /// DefaultIsEnabled true yields true, while an explicit false stays false. Each parameter
        /// is written as its key with the user value.
        /// </summary>
        private static GovernanceCounterEntry ConvertToGovernanceCounterEntry(ConfigurationEntry entry) => new()
        {
            Id = entry.Id,
            IsEnabled = entry.IsEnabled ?? entry.DefaultIsEnabled,
            Parameters = entry.Parameters.Select(p => new GovernanceParameterEntry
            {
                Name = p.Key,
                Value = p.UserValue
            }).ToList()
        };

        /// <summary>
        /// Same mapping as the counter variant plus the resolved error level; these
        /// ConfigurationEntry overloads serve the profile-based path.
        /// </summary>
        private static GovernanceRuleEntry ConvertToGovernanceRuleEntry(ConfigurationEntry entry) => new()
        {
            Id = entry.Id,
            ErrorLevel = entry.ResolvedErrorLevel,
            IsEnabled = entry.IsEnabled ?? entry.DefaultIsEnabled,
            Parameters = entry.Parameters.Select(p => new GovernanceParameterEntry
            {
                Name = p.Key,
                Value = p.UserValue
            }).ToList()
        };

        /// <summary>
        /// Overloads for the file-based path: the id comes from CounterId, and parameters keep
        /// their Name and Value.
        /// </summary>
        private static GovernanceCounterEntry ConvertToGovernanceCounterEntry(CounterEntry entry) => new()
        {
            Id = entry.CounterId,
            IsEnabled = entry.IsEnabled ?? entry.DefaultIsEnabled,
            Parameters = entry.Parameters.Select(p => new GovernanceParameterEntry
            {
                Name = p.Name,
                Value = p.Value
            }).ToList()
        };

        /// <summary>
        /// The id comes from RuleId; as in every mapping here, a null IsEnabled is replaced by
        /// DefaultIsEnabled.
        /// </summary>
        private static GovernanceRuleEntry ConvertToGovernanceRuleEntry(RuleEntry entry) => new GovernanceRuleEntry
        {
            Id = entry.RuleId,
            ErrorLevel = entry.ResolvedErrorLevel,
            IsEnabled = entry.IsEnabled ?? entry.DefaultIsEnabled,
            Parameters = entry.Parameters.Select(p => new GovernanceParameterEntry
            {
                Name = p.Name,
                Value = p.Value
            }).ToList()
        };
    }
}

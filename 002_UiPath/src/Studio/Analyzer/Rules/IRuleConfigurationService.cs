/*
 * Declares the rule configuration service. It loads configuration for a profile key, saves it, and
 * lets callers read and replace the configuration entries. It also finds the active rules,
 * counters and metadata for an inspection object. Extra rule assemblies can come from an
 * additional folder with an optional filter, and governance settings with filter lists can narrow
 * the rules.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Governance.Models;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.Rules
{
    public interface IRuleConfigurationService
    {
        void SetAdditionalRuleFolder(string additionalRuleFolder, string fileFilter = null);
        Task LoadConfiguration(string profileKey);
        Task SaveConfiguration();
        IReadOnlyCollection<ConfigurationEntry> GetEntries();
        void UpdateEntries(IReadOnlyCollection<ConfigurationEntry> entries);
        /// <summary>
        /// These three queries are generic over the inspection object type, so each returned rule,
        /// counter or metadata item is typed to the same T that was passed in.
        /// </summary>
        IReadOnlyCollection<Rule<T>> GetActiveRules<T>(T obj) where T : IInspectionObject;
        IReadOnlyCollection<Counter<T>> GetActiveCounters<T>(T obj) where T : IInspectionObject;
        IReadOnlyCollection<Metadata<T>> GetActiveMetadata<T>(T obj) where T : IInspectionObject;
        void SetCustomRuleConfigFilePath(string configFilePath);
        void SetRulesFilters(GovernanceRulesConfig rulesConfig, List<string> ruleFilters);
    }
}

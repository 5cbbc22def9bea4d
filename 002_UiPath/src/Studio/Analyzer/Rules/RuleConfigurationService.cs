/*
 * Merges the analyzer rules and counters found by the rule loader with the stored rule
 * configuration, then answers which of them are active for a given inspection-object type.
 * LoadConfiguration is the entry point: it loads rules and counters, reads the configuration, then
 * registers each inspector by updating or adding its entry and marking entries without an
 * implementation. GetActiveRules, GetActiveCounters and GetActiveMetadata first filter by the
 * scope list in _ruleFilters, then check the configuration and copy configured values onto the
 * rule objects. GetEntries and UpdateEntries expose the configuration for editing, and
 * SaveConfiguration writes it back. Most members read _ruleConfig without a null check, so
 * LoadConfiguration must run before them.
 */
using System.Diagnostics;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Governance.Models;
using UiPath.Analyzer.Shared.Governance.Services;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules.Configuration;
using UiPath.Studio.Analyzer.Service;
using UiPath.Studio.Contracts.Utils;

namespace UiPath.Studio.Analyzer.Rules
{
    internal sealed class RuleConfigurationService : IRuleConfigurationService
    {
        /// <summary>
        /// Scope labels written into entries by GetScopeString; CodedWorkflowScope is only used for
        /// coded rules in GetEntries.
        /// </summary>
        private const string WorkflowScope = "Workflow";
        private const string ProjectScope = "Project";
        private const string ActivityScope = "Activity";
        private const string CodedWorkflowScope = "Coded Workflow";

        private readonly IRuleLoader _ruleLoader;
        private readonly IConfigurationFileLoader _configurationFileLoader;
        /// <summary>
        /// Called once per SetRulesFilters call to build a governance filter for the supplied
        /// GovernanceRulesConfig.
        /// </summary>
        private readonly Func<GovernanceRulesConfig, IAnalyzerGovernanceFilterService> _filterServiceFactory;
        private readonly IUrlService _urlService;
        private readonly IApplicationInfoService _applicationInfoService;

        /// <summary>
        /// Stays null until SetRulesFilters is called; registration uses null-conditional calls, so
        /// entries pass through unfiltered until then.
        /// </summary>
        private IAnalyzerGovernanceFilterService _filterService;
        /// <summary>
        /// Null until LoadConfiguration assigns it; ConfigureRule, GetEntries, UpdateEntries and
        /// CheckImplementations dereference it directly.
        /// </summary>
        private RuleConfig _ruleConfig;
        /// <summary>
        /// An inspector is active only if one of its ApplicableScopes is in this list; containing
        /// "DevelopmentRule" also admits inspectors that declare no scopes.
        /// </summary>
        private List<string> _ruleFilters = new(){ "DevelopmentRule" };

        public RuleConfigurationService(
            IRuleLoader ruleLoader,
            IConfigurationFileLoader configurationFileLoader,
            Func<GovernanceRulesConfig, IAnalyzerGovernanceFilterService> filterServiceFactory,
            IUrlService urlService,
            IApplicationInfoService applicationInfoService)
        {
            _ruleLoader = ruleLoader;
            _configurationFileLoader = configurationFileLoader;
            _filterServiceFactory = filterServiceFactory;
            _urlService = urlService;
            _applicationInfoService = applicationInfoService;
        }

        public void SetAdditionalRuleFolder(string additionalRuleFolder, string fileFilter = default)
        {
            // The folder is only read when LoadConfiguration next calls LoadRulesAndCounters.
            _ruleLoader.SetAdditionalRuleFolder(additionalRuleFolder, fileFilter);
        }

        public void SetCustomRuleConfigFilePath(string configFilePath)
        {
            // The configuration file set here is read on the next LoadConfiguration.
            _configurationFileLoader.SetConfigFilePath(configFilePath, true);
        }

        public Task LoadConfiguration(string profileKey)
        {
            // Rules must be loaded before registration below, which reads them back through
            // GetRules and GetCounters.
            _ruleLoader.LoadRulesAndCounters(profileKey);

            _ruleConfig = _configurationFileLoader.LoadConfiguration();

            // Falls back to an empty configuration so registration can still add an entry for
            // every loaded rule and counter.
            _ruleConfig ??= new RuleConfig();

            var loadedRules = _ruleLoader.GetRules();
            // Registration mutates _ruleConfig, so it has to follow the assignment above; the rule
            // list is handled before counters, and each ends by refreshing NotImplemented flags.
            RegisterRules(loadedRules);

            var loadedCounters = _ruleLoader.GetCounters();
            RegisterCounters(loadedCounters);
            return Task.CompletedTask;
        }

        public Task SaveConfiguration()
        {
            // Writes the in-memory configuration, including entries added during registration,
            // defaults filled in by ConfigureRule, and edits from UpdateEntries.
            _configurationFileLoader.SaveConfiguration(_ruleConfig);
            return Task.CompletedTask;
        }

        public void SetRulesFilters(GovernanceRulesConfig rulesConfig, List<string> ruleFilters)
        {
            // The new filter service only affects entries touched by the next registration pass,
            // while the new scope list takes effect immediately for GetActive* and GetEntries.
            _filterService = _filterServiceFactory(rulesConfig);
            _ruleFilters = ruleFilters;
        }

        public IReadOnlyCollection<Rule<T>> GetActiveRules<T>(T obj) where T : IInspectionObject
        {
            // The obj argument is never read; selection depends only on the type argument T.
            var proposedRules = _ruleLoader.GetRules<T>();

            var applicableRules = new List<Rule<T>>();
            // Scope filtering happens first, then ConfigureRule both decides inclusion and writes
            // configured parameter values and error level into the shared rule instance.
            foreach (var rule in GetForCurrentConfiguration(proposedRules))
            {
                if (ConfigureRule(rule))
                {
                    applicableRules.Add(rule);
                }
            }

            return applicableRules;
        }

        public IReadOnlyCollection<Counter<T>> GetActiveCounters<T>(T obj) where T : IInspectionObject
        {
            var proposedCounters = _ruleLoader.GetCounters<T>();

            var applicableCounters = new List<Counter<T>>();
            foreach (var counter in GetForCurrentConfiguration(proposedCounters))
            {
                if (ConfigureCounter(counter))
                {
                    applicableCounters.Add(counter);
                }
            }

            return applicableCounters;
        }

        public IReadOnlyCollection<Metadata<T>> GetActiveMetadata<T>(T obj) where T : IInspectionObject
        {
            var proposedMetadata = _ruleLoader.GetMetadata<T>();

            // Metadata is filtered by scope only; it has no configuration entry and is never
            // disabled by the configuration file.
            var applicableMetadata = GetForCurrentConfiguration(proposedMetadata);

            return applicableMetadata.ToList();
        }

        // returns whether or not the rules configuration allows to run the given rule
        private bool ConfigureRule<T>(Rule<T> ruleToConfig) where T : IInspectionObject
        {
            // Matches by id ignoring case, so "ST-NMG-001" and "st-nmg-001" find the same entry.
            var ruleConfigEntry = _ruleConfig.Rules.FirstOrDefault(r => string.Equals(r.RuleId, ruleToConfig.Id, StringComparison.OrdinalIgnoreCase));
            if (ruleConfigEntry == null)
            {
                // the rule was not found in the config file => create an entry for it in the configuration
                //  => not adding it, but returning true: the rule will be added in RegisterRules, but will be ignored for the surrent execution
                return true;
            }

            // Writes the default into the entry, so the value is explicit in memory and appears in
            // a later save.
            ruleConfigEntry.IsEnabled ??= ruleConfigEntry.DefaultIsEnabled;

            // Only an explicit false disables the rule; a value still null after the fallback
            // leaves it active.
            if (ruleConfigEntry.IsEnabled == false)
            {
                return false;
            }

            // Only names that exist on both sides are copied; a stored Value of null resolves to
            // DefaultValue, for example Value null with DefaultValue "30" gives the rule parameter
            // "30".
            if (ruleConfigEntry.Parameters.Any() && ruleToConfig.Parameters != null)
            {
                foreach (var parameter in ruleConfigEntry.Parameters)
                {
                    if (ruleToConfig.Parameters.ContainsKey(parameter.Name))
                    {
                        ruleToConfig.Parameters[parameter.Name].Value = parameter.Value ?? parameter.DefaultValue;
                    }
                }
            }

            // Counters have no equivalent step; only rules take their severity from the entry.
            ruleToConfig.ErrorLevel = ruleConfigEntry.ResolvedErrorLevel;

            return true;
        }

        // returns whether or not the rules configuration allows to run the given counter
        private bool ConfigureCounter<T>(Counter<T> counterToConfig) where T : IInspectionObject
        {
            // Mirrors ConfigureRule for counters, including the IsEnabled fallback and parameter
            // copying, but has no error level to apply.
            var counterConfigEntry = _ruleConfig.Counters.FirstOrDefault(c => string.Equals(c.CounterId, counterToConfig.Id, StringComparison.OrdinalIgnoreCase));

            if (counterConfigEntry == null)
            {
                //  create an entry for it in the configuration
                //  => not adding it, but returning true: the counter will be added in RegisterCounters, but will be ignored for the current execution
                return true;
            }

            counterConfigEntry.IsEnabled ??= counterConfigEntry.DefaultIsEnabled;

            if (counterConfigEntry.IsEnabled == false)
            {
                return false;
            }

            if (counterConfigEntry.Parameters.Any() && counterToConfig.Parameters != null)
            {
                foreach (var parameter in counterConfigEntry.Parameters)
                {
                    if (counterToConfig.Parameters.ContainsKey(parameter.Name))
                    {
                        counterToConfig.Parameters[parameter.Name].Value = parameter.Value ?? parameter.DefaultValue;
                    }
                }
            }

            return true;
        }

        private void RegisterRules(IReadOnlyCollection<Rule> rules)
        {
            foreach (var rule in rules)
            {
                // Patched before the entry is built or updated, so the stored DefaultErrorLevel is
                // never TraceLevel.Off.
                PatchErrorLevel(rule);

                var ruleEntry = _ruleConfig?.Rules.FirstOrDefault(e => string.Equals(e.RuleId, rule.Id, StringComparison.InvariantCultureIgnoreCase));
                if (ruleEntry != null)
                {
                    // the rule was found in the config file => update the config entry with the new data
                    ruleEntry.Scope = GetScopeString(rule);
                    ruleEntry.Description = rule.Name;
                    ruleEntry.Recommendation = rule.RecommendationMessage;
                    ruleEntry.DefaultErrorLevel = rule.DefaultErrorLevel;
                    ruleEntry.DefaultIsEnabled = rule.DefaultIsEnabled;
                    ruleEntry.DocumentationLink = rule.DocumentationLink;
                    // A rule with null Parameters is treated as having none.
                    foreach (var parameter in rule.Parameters ?? [])
                    {
                        // Parameter names are compared case-sensitively here, unlike rule ids.
                        var parameterEntry = ruleEntry.Parameters.FirstOrDefault(p => p.Name == parameter.Key);
                        if (parameterEntry is null)
                        {
                            // A parameter new to this rule is seeded with the implementation's
                            // current Value.
                            ruleEntry.Parameters.Add(new ParameterEntry
                            {
                                Name = parameter.Key,
                                ParameterLocalizedName = parameter.Value.LocalizedDisplayName,
                                Value = parameter.Value.Value,
                                DefaultValue = parameter.Value.DefaultValue,
                                ConstraintRegex = parameter.Value?.ConstraintRegex
                            });
                        }
                        else
                        {
                            // update the entry with the resolved value from the rule implementation, if it exists
                            parameterEntry.ConstraintRegex = parameter.Value?.ConstraintRegex;
                            // Value is deliberately left untouched so a user-set value survives
                            // reloads.
                            parameterEntry.DefaultValue = parameter.Value.DefaultValue;
                            parameterEntry.ParameterLocalizedName = parameter.Value.LocalizedDisplayName;
                        }
                    }

                    // ToList takes a snapshot so entries can be removed from the underlying list
                    // during the loop.
                    foreach (var ruleEntryParameter in ruleEntry.Parameters.ToList())
                    {
                        // remove parameters entries that no longer exist in the rule implementation, if any
                        if (rule.Parameters?.ContainsKey(ruleEntryParameter.Name) != true)
                        {
                            ruleEntry.Parameters.Remove(ruleEntryParameter);
                        }
                    }

                    // The filter sees the entry after it has been refreshed from the
                    // implementation.
                    _filterService?.Accept(ruleEntry);
                }
                else
                {
                    // the rule was not found in the config file => create an entry for it in the configuration
                    var ruleData = new RuleEntry()
                    {
                        DefaultIsEnabled = rule.DefaultIsEnabled,
                        Description = rule.Name,
                        RuleId = rule.Id,
                        ErrorLevel = rule.ErrorLevel,
                        DefaultErrorLevel = rule.DefaultErrorLevel,
                        Recommendation = rule.RecommendationMessage,
                        DocumentationLink = rule.DocumentationLink,
                        Scope = GetScopeString(rule)
                    };

                    if (rule.Parameters != null)
                    {
                        foreach (var parameter in rule.Parameters)
                        {
                            // Unlike the update branch, new entries get no Value, so ConfigureRule
                            // resolves them to DefaultValue.
                            ruleData.Parameters.Add(new ParameterEntry
                            {
                                Name = parameter.Key,
                                ParameterLocalizedName = parameter.Value.LocalizedDisplayName,
                                DefaultValue = parameter.Value?.DefaultValue,
                                ConstraintRegex = parameter.Value?.ConstraintRegex
                            });
                        }
                    }
                    // The filter runs before the entry joins the configuration.
                    _filterService?.Accept(ruleData);
                    _ruleConfig.Rules.Add(ruleData);
                }
            }

            // Runs after every loaded rule has an entry, so only entries read from the file can
            // end up marked as not implemented.
            CheckImplementations(rules);
        }

        private void PatchErrorLevel(Rule rule)
        {
            // Example: DefaultErrorLevel Off with ErrorLevel Warning becomes Warning; with
            // ErrorLevel also Off, the next check sets Info.
            if (rule.DefaultErrorLevel == TraceLevel.Off && rule.DefaultErrorLevel != rule.ErrorLevel)
            {
                rule.DefaultErrorLevel = rule.ErrorLevel;
            }

            if (rule.DefaultErrorLevel == TraceLevel.Off)
            {
                rule.DefaultErrorLevel = TraceLevel.Info; // default to info if not set
            }
        }

        private void CheckImplementations(IReadOnlyCollection<Rule> rules)
        {
            // Every configuration entry is re-evaluated, so an entry whose rule reappears in a
            // later load is marked implemented again.
            foreach (var rule in _ruleConfig.Rules)
            {
                if (!rules.Any(r => string.Equals(rule.RuleId, r.Id, StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Such entries remain in the configuration and are saved, but GetEntries hides
                    // them.
                    rule.NotImplemented = true;
                }
                else
                {
                    rule.NotImplemented = false;
                }
            }
        }

        private void RegisterCounters(IReadOnlyCollection<Counter> counters)
        {
            foreach (var counter in counters)
            {
                // Same merge as RegisterRules, but counters carry no error level or
                // recommendation, and stored parameters missing from the implementation are not
                // removed.
                var counterEntry = _ruleConfig?.Counters.FirstOrDefault(e => string.Equals(e.CounterId, counter.Id, StringComparison.InvariantCultureIgnoreCase));
                if (counterEntry != null)
                {
                    // the counter was found in the config file => update the config entry with the new data
                    counterEntry.Scope = GetScopeString(counter);
                    counterEntry.Description = counter.Name;
                    counterEntry.DefaultIsEnabled = counter.DefaultIsEnabled;
                    counterEntry.DocumentationLink = counter.DocumentationLink;
                    // A counter with null Parameters is treated as having none.
                    foreach (var parameter in counter.Parameters ?? [])
                    {
                        var parameterEntry = counterEntry.Parameters.FirstOrDefault(p => p.Name == parameter.Key);
                        if (parameterEntry is null)
                        {
                            counterEntry.Parameters.Add(new ParameterEntry
                            {
                                Name = parameter.Key,
                                ParameterLocalizedName = parameter.Value.LocalizedDisplayName,
                                Value = parameter.Value.Value,
                                DefaultValue = parameter.Value.DefaultValue,
                                ConstraintRegex = parameter.Value?.ConstraintRegex
                            });
                        }
                        else
                        {
                            // update the entry with the resolved value from the counter implementation, if it exists
                            parameterEntry.ConstraintRegex = parameter.Value?.ConstraintRegex;
                            // Value is left untouched so a stored value survives reloads.
                            parameterEntry.DefaultValue = parameter.Value.DefaultValue;
                            parameterEntry.ParameterLocalizedName = parameter.Value.LocalizedDisplayName;
                        }
                    }

                    // The filter sees the entry after it has been refreshed from the
                    // implementation.
                    _filterService?.Accept(counterEntry);
                }
                else
                {
                    // the counter was not found in the config file => create an entry for it in the configuration
                    var counterData = new CounterEntry()
                    {
                        DefaultIsEnabled = counter.DefaultIsEnabled,
                        Description = counter.Name,
                        CounterId = counter.Id,
                        Scope = GetScopeString(counter),
                        DocumentationLink = counter.DocumentationLink
                    };

                    if (counter.Parameters != null)
                    {
                        foreach (var parameter in counter.Parameters)
                        {
                            counterData.Parameters.Add(new ParameterEntry
                            {
                                Name = parameter.Key,
                                ParameterLocalizedName = parameter.Value?.LocalizedDisplayName,
                                DefaultValue = parameter.Value?.DefaultValue,
                                ConstraintRegex = parameter.Value?.ConstraintRegex
                            });
                        }
                    }

                    // The filter runs before the entry joins the configuration.
                    _filterService?.Accept(counterData);
                    _ruleConfig.Counters.Add(counterData);
                }
            }

            // Runs after every loaded counter has an entry.
            CheckImplementations(counters);
        }

        private void CheckImplementations(IReadOnlyCollection<Counter> counters)
        {
            // Marks each stored counter entry by whether a loaded counter with the same id,
            // ignoring case, exists.
            foreach (var counter in _ruleConfig.Counters)
            {
                if (!counters.Any(r => string.Equals(counter.CounterId, r.Id, StringComparison.InvariantCultureIgnoreCase)))
                {
                    counter.NotImplemented = true;
                }
                else
                {
                    counter.NotImplemented = false;
                }
            }
        }

        private bool AppliesToCurrentConfiguration(AnalyzerInspector inspector)
        {
            // Missing scopes count as "DevelopmentRule": with filters ["DevelopmentRule"] a
            // scopeless inspector matches, with filters ["X"] it does not, matching
            // GetForCurrentConfiguration.
            var scopesTheRuleIsApplicableFor = inspector.ApplicableScopes ?? new() { "DevelopmentRule" };
            return scopesTheRuleIsApplicableFor.Any(scope => _ruleFilters.Contains(scope));
        }

        /// <summary>
        /// Get rules and counters metadata that are in the json config and also in loaded rule/counters
        /// </summary>
        public IReadOnlyCollection<ConfigurationEntry> GetEntries()
        {
            // Ids of loaded rules and counters that pass the current scope filter; the queries are
            // deferred and re-evaluated per entry in the Contains checks below.
            var currentlyLoadedRules = _ruleLoader.GetRules().Where(AppliesToCurrentConfiguration).Select(x => x.Id);
            var currentlyLoadedCounters = _ruleLoader.GetCounters().Where(AppliesToCurrentConfiguration).Select(x => x.Id);
            // Coded rules are not scope-filtered and have no configuration entries, so they are
            // always listed as enabled.
            var currentlyLoadedCodedRules = _ruleLoader.GetCodedRules();
            // An entry is listed only if it is implemented and its rule is currently in scope.
            var configRules = _ruleConfig.Rules.Where(IsImplemented).Where(x => currentlyLoadedRules.Contains(x.RuleId));
            var configCounters = _ruleConfig.Counters.Where(IsImplemented).Where(x => currentlyLoadedCounters.Contains(x.CounterId));
            return configRules
                .Select(r => new ConfigurationEntry
                {
                    ErrorLevel = r.ErrorLevel,
                    DefaultErrorLevel = r.DefaultErrorLevel,
                    Description = r.Description,
                    Id = r.RuleId,
                    IsEnabled = r.IsEnabled,
                    DefaultIsEnabled = r.DefaultIsEnabled,
                    Parameters = r.Parameters.Select(p => new ConfigurationParameter
                    {
                        Key = p.Name,
                        LocalizedName = p.ParameterLocalizedName,
                        UserValue = p.Value,
                        DefaultValue = p.DefaultValue,
                        ConstraintRegex = p.ConstraintRegex
                    }).ToList(),
                    Recommendation = r.Recommendation,
                    DocumentationLink = r.DocumentationLink ?? _urlService.GetRulesHelpUrl(_applicationInfoService.CurrentVersion, r.RuleId),
                    Scope = r.Scope,
                    IsRule = true
                })
                .Union(configCounters.Select(c => new ConfigurationEntry
                {
                    ErrorLevel = TraceLevel.Info,
                    Description = c.Description,
                    Id = c.CounterId,
                    IsEnabled = c.IsEnabled,
                    DefaultIsEnabled = c.DefaultIsEnabled,
                    Parameters = new List<ConfigurationParameter>(),
                    Recommendation = string.Empty,
                    DocumentationLink = c.DocumentationLink ?? _urlService.GetRulesHelpUrl(_applicationInfoService.CurrentVersion, c.CounterId),
                    Scope = c.Scope,
                    IsRule = false
                }))
                .Union(currentlyLoadedCodedRules.Select(c => new ConfigurationEntry
                {
                    ErrorLevel = TraceLevel.Error,
                    Description = c.SupportedDiagnostics.FirstOrDefault()?.Title?.ToString(),
                    Id = c.SupportedDiagnostics.FirstOrDefault()?.Id?.Replace('_', '-'),
                    IsEnabled = true,
                    DefaultIsEnabled = true,
                    Parameters = new List<ConfigurationParameter>(),
                    Recommendation = string.Empty,
                    DocumentationLink = _urlService.GetCodedRulesHelpUrl(_applicationInfoService.CurrentVersion, c.SupportedDiagnostics.First().Id),
                    Scope = CodedWorkflowScope,
                    IsRule = true
                }))
                .ToList();
        }

        /// <summary>
        /// Applies edited entries to the in-memory configuration; ids with no matching entry are
        /// ignored, and changes are only written by SaveConfiguration.
        /// </summary>
        public void UpdateEntries(IReadOnlyCollection<ConfigurationEntry> entries)
        {
            foreach (var entry in entries)
            {
                if (entry.IsRule)
                {
                    // Rule edits replace enablement, parameters, recommendation and both
                    // severities, and ConfigureRule picks them up on the next GetActiveRules call.
                    var r = _ruleConfig.Rules.FirstOrDefault(r => string.Equals(r.RuleId, entry.Id, StringComparison.OrdinalIgnoreCase));
                    if (r != null)
                    {
                        r.IsEnabled = entry.IsEnabled;
                        // The parameter list is replaced wholesale, so parameters missing from the
                        // edited entry are dropped until the next registration re-adds them.
                        r.Parameters = entry.Parameters.Select(cp => new ParameterEntry
                        {
                            Name = cp.Key,
                            ParameterLocalizedName = cp.LocalizedName,
                            Value = cp.UserValue,
                            DefaultValue = cp.DefaultValue,
                            ConstraintRegex = cp.ConstraintRegex
                        }).ToList();
                        r.Recommendation = entry.Recommendation;
                        r.ErrorLevel = entry.ErrorLevel;
                        r.DefaultErrorLevel = entry.DefaultErrorLevel;
                        r.DefaultIsEnabled = entry.DefaultIsEnabled;
                    }
                }
                else
                {
                    var c = _ruleConfig.Counters.FirstOrDefault(r => string.Equals(r.CounterId, entry.Id, StringComparison.OrdinalIgnoreCase));
                    if (c != null)
                    {
                        // For counters only the enabled flag is taken from the edited entry.
                        c.IsEnabled = entry.IsEnabled;
                    }
                }
            }
        }

        private static string GetScopeString(AnalyzerInspector rule)
        {
            // Reads generic arguments of the runtime type, so Rule<IActivityModel> yields
            // "Activity"; a type with no matching argument falls through to "Project".
            var inspectionObjectTypeArg = rule.GetType().GetGenericArguments().FirstOrDefault(t => typeof(IInspectionObject).IsAssignableFrom(t));
            if (inspectionObjectTypeArg == typeof(IActivityModel))
            {
                return ActivityScope;
            }

            if (inspectionObjectTypeArg == typeof(IWorkflowModel))
            {
                return WorkflowScope;
            }

            return ProjectScope;
        }

        private IEnumerable<T> GetForCurrentConfiguration<T>(IReadOnlyCollection<T> proposedInspectors) where T : AnalyzerInspector
        {
            // Example: with filters ["DevelopmentRule", "X"], an inspector scoped ["X"] and one
            // with null scopes are both returned; with ["X"] alone, only the first.
            IEnumerable<T> configuredInspectors = proposedInspectors
                .Where(r => r.ApplicableScopes != null && r.ApplicableScopes.Any(sc => _ruleFilters.Contains(sc)));
            IEnumerable<T> defaultInspectors = proposedInspectors.Where(r => r.ApplicableScopes == null);
            // The two sets are disjoint because one needs non-null scopes and the other null, so
            // the Union only concatenates them.
            return _ruleFilters.Contains("DevelopmentRule") ?
                configuredInspectors.Union(defaultInspectors) :
                configuredInspectors;
        }

        private static bool IsImplemented(RuleEntry rule)
        {
            // Used as a method group in GetEntries to drop entries flagged during
            // CheckImplementations.
            return !rule.NotImplemented;
        }

        private static bool IsImplemented(CounterEntry counter)
        {
            return !counter.NotImplemented;
        }
    }
}

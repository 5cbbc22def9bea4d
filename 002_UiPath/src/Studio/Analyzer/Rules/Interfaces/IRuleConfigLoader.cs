/*
 * Declares a single call that produces a RuleConfig.
 */
using UiPath.Studio.Analyzer.Rules.Configuration;

namespace UiPath.Studio.Analyzer.Rules.Interfaces
{
    public interface IRuleConfigLoader
    {
        RuleConfig GetRuleConfiguration();
    }
}

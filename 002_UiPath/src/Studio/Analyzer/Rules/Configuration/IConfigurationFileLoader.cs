/*
 * Declares the reading and writing of a RuleConfig in a config file, whose path and read-only flag
 * are given through SetConfigFilePath.
 */
namespace UiPath.Studio.Analyzer.Rules.Configuration
{
    internal interface IConfigurationFileLoader
    {
        void SetConfigFilePath(string configFilePath, bool isReadOnly);
        RuleConfig LoadConfiguration();
        void SaveConfiguration(RuleConfig ruleConfig);
    }
}

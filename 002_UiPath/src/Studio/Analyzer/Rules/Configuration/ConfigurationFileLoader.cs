/*
 * Reads and writes the rule configuration JSON through an injected IFileSystem. The path is either
 * given through SetConfigFilePath or, while still blank, resolved to a default file under the
 * local application data folder on the first load or save. Loading parses the JSON, rewrites
 * old-format files in place through SaveConfiguration, then keeps one rule and one counter per id.
 * Both load and save catch every exception and send it to Trace, so callers get null or a silent
 * no-op instead of a failure, and file access runs under one lock.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Analyzer.Shared;

namespace UiPath.Studio.Analyzer.Rules.Configuration;

 internal sealed class ConfigurationFileLoader : IConfigurationFileLoader
    {
        private const string ConfigFileName  = "RuleConfig.json";
        private const string RuleFolderName = @"UiPath\Rules";

        /// <summary>
        /// Starts null; SetupConfigFilePath replaces it with the default path whenever it is null
        /// or whitespace.
        /// </summary>
        private string _configFilePath = null!;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// When true, SaveConfiguration returns without writing, including the rewrite that
        /// migration asks for.
        /// </summary>
        private bool _isReadOnlyConfig;

        private readonly object _syncObject = new();

        public ConfigurationFileLoader(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Takes no copy and does no checks; a blank path is later swapped for the default one, and
        /// that swap clears the read-only flag.
        /// </summary>
        public void SetConfigFilePath(string configFilePath, bool isReadOnly)
        {
            _configFilePath = configFilePath;
            _isReadOnlyConfig = isReadOnly;
        }

        public RuleConfig? LoadConfiguration()
        {
            try
            {
                SetupConfigFilePath();

                // A missing file and a parse failure both end in null, so callers cannot tell them
                // apart.
                if (!_fileSystem.File.Exists(_configFilePath))
                {
                    // don't throw exception, because it would kill the analysis
                    return null;
                }

                lock (_syncObject)
                {
                    // JObject.Parse throws on invalid JSON or a non-object root; the catch below
                    // turns that into null.
                    var jObject = JObject.Parse(_fileSystem.File.ReadAllText(_configFilePath));
                    // Migration calls SaveConfiguration, which takes the same lock again; C# lock
                    // is reentrant on one thread, so this does not deadlock.
                    jObject = MigrateOldConfig(jObject);
                    return RemoveDuplicateEntries(jObject.ToObject<RuleConfig>()!);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }

            return null;
        }

        public void SaveConfiguration(RuleConfig ruleConfig)
        {
            if (ruleConfig == null)
            {
                throw new ArgumentNullException(nameof(ruleConfig));
            }

            try
            {
                SetupConfigFilePath();

                // don't try to save if there is nowhere to save
                if (_isReadOnlyConfig)
                {
                    return;
                }

                lock (_syncObject)
                {
                    // Stamps the caller's object with the current version on every save, before
                    // serializing.
                    ruleConfig.Version = RuleConfig.CurrentVersion;
                    _fileSystem.File.WriteAllText(_configFilePath, JsonConvert.SerializeObject(ruleConfig, Formatting.Indented));
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
        }

        private void SetupConfigFilePath()
        {
            if (!string.IsNullOrWhiteSpace(_configFilePath))
            {
                return;
            }

            // SpecialFolderOption.Create makes the application data folder if it does not exist
            // yet.
            var appDataDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            var ruleConfigDirectory = _fileSystem.Path.Combine(appDataDirectory, RuleFolderName);

            if (!_fileSystem.Directory.Exists(ruleConfigDirectory))
            {
                _fileSystem.Directory.CreateDirectory(ruleConfigDirectory);
            }

            _configFilePath = _fileSystem.Path.Combine(ruleConfigDirectory, ConfigFileName);
            // The default location counts as writable, so any earlier read-only setting is
            // dropped.
            _isReadOnlyConfig = false;
        }

        /// <summary>
        /// Handles migration when the description file is stored in the rule config.
        /// </summary>
        /// <param name="jObject">The config file configuration of the analysis</param>
        /// <returns>A new JObject containing the new format of the config file</returns>
        private JObject MigrateOldConfig(JObject jObject)
        {
            var isOldVersion = false;

            // Only the first rule row is checked, e.g.
            // {"Rules":[{"RuleId":"A","Description":"d"}]} marks the file as old.
            if (jObject.TryGetValue("Rules", out var jValue) && jValue.HasValues)
            {
                if (jValue.First is JObject jRow && jRow.Properties().Any(c => c.Name == "Description" || c.Name == "Recommendation"))
                {
                    isOldVersion = true;
                }
            }

            if (!isOldVersion)
            {
                return jObject;
            }

            // Description and Recommendation are JsonIgnore on the entry types, so this round trip
            // drops them; the save writes that slimmer form, and FromObject returns it for further
            // processing.
            var ruleConfig = jObject.ToObject<RuleConfig>();
            SaveConfiguration(ruleConfig!);
            return JObject.FromObject(ruleConfig!);
        }

        private static RuleConfig RemoveDuplicateEntries(RuleConfig ruleConfig)
        {
            // First entry per id wins, compared case-insensitively, e.g. "RuleA" then "rulea"
            // keeps only "RuleA"; counters are deduplicated the same way by CounterId.
            ruleConfig.Rules = ruleConfig.Rules.GroupBy(rule => rule.RuleId, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();
            ruleConfig.Counters = ruleConfig.Counters.GroupBy(rule => rule.CounterId, StringComparer.OrdinalIgnoreCase).Select(g => g.First()).ToList();

            return ruleConfig;
        }
    }

/*
 * On its first LoadRulesAndCounters call, collects assemblies from the bin Rules folder, the
 * optional extra folder and the assembly loader's rule assemblies. The scanner turns each assembly
 * into registration actions, which then run against this instance. After one complete load, later
 * calls return at once, even with another profile key or extra folder. Rule, counter and metadata
 * queries go to the AnalyzerConfigurationService base.
 */
using System.ComponentModel.Composition;
using System.IO.Abstractions;
using System.Reflection;
using Microsoft.CodeAnalysis.Diagnostics;
using OmniSharp.Services;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Analyzer.Shared.Service;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.AssemblyLoading;
using UiPath.Studio.Analyzer.Rules.Loading;
using UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows;
using IRule = UiPath.Analyzer.Shared.Interfaces.IRule;

namespace UiPath.Studio.Analyzer.Rules;

internal sealed class RuleLoader : AnalyzerConfigurationService, IRuleLoader
    {
        private readonly IFileSystem _fileSystem;
        private readonly IAnalyzerAssemblyScanner _assemblyScanner;
        private readonly IAssemblyLoader _assemblyLoader;
        private readonly IDirectoryAssemblyLoader _directoryAssemblyLoader;

        private string _additionalRuleFolder;
        private string _fileFilter;
        /// <summary>
        /// Set only after every registration action has run; if one throws, the next call loads
        /// everything again and repeats the actions that already ran.
        /// </summary>
        private bool _rulesLoaded;
        private readonly IEnumerable<ICodeActionProvider> _codeActionProvider;

        public RuleLoader(IFileSystem fileSystem, IAssemblyLoader assemblyLoader, IDirectoryAssemblyLoader directoryAssemblyLoader, IAnalyzerAssemblyScanner assemblyScanner, [ImportMany] IEnumerable<ICodeActionProvider> codeActionProvider)
        {
            _fileSystem = fileSystem;
            _assemblyLoader = assemblyLoader;
            _assemblyScanner = assemblyScanner;
            _directoryAssemblyLoader = directoryAssemblyLoader;
            _codeActionProvider = codeActionProvider;
        }

        /// <summary>
        /// Loads the rules and counters that were not already loaded by the library and application.
        /// </summary>
        public void LoadRulesAndCounters(string profileKey)
        {
            if (_rulesLoaded)
            {
                return;
            }

            // Stored on the base before any registration action runs, so the profile is in place
            // while they execute.
            ActiveProfile = profileKey;

            // load all assemblies, rules stated in them will be loaded using the exports of the assembly
            var assemblyList = new List<Assembly>();
            assemblyList.AddRange(RuleLoaderCommon.GetBinFolderRules(_fileSystem, _directoryAssemblyLoader));
            assemblyList.AddRange(RuleLoaderCommon.GetAdditionalRulesFolderAssembly(_additionalRuleFolder, _fileFilter, _fileSystem, _directoryAssemblyLoader));

            assemblyList.AddRange(_assemblyLoader.GetRuleAssemblies().Select(pair => pair.Assembly));

            var registrationActions = new List<Action<IAnalyzerConfigurationService>>();

            // Deduplicating first means each assembly is scanned once, and each scan receives the
            // whole deduplicated list.
            var asms = assemblyList.Distinct().ToList();
            foreach (var assembly in asms)
            {
                registrationActions.AddRange(_assemblyScanner.ScanAssembly(assembly, asms));
            }

            // All actions are collected before any runs, so if scanning any assembly throws,
            // nothing is registered.
            foreach (var registrationAction in registrationActions)
            {
                registrationAction(this);
            }

            _rulesLoaded = true;
        }

        public override bool HasFeature(string name)
        {
            // "SettingsV1" is always reported as unsupported; every other name is decided by
            // HasFeatureInternal.
            return name != "SettingsV1" && Api.WorkflowDesignApi.HasFeatureInternal(name);
        }

        public void SetAdditionalRuleFolder(string additionalRuleFolder, string? fileFilter = null)
        {
            // Has no effect once rules are loaded, because LoadRulesAndCounters then returns
            // early.
            _additionalRuleFolder = additionalRuleFolder;
            _fileFilter = fileFilter;
        }

        public DiagnosticAnalyzer[] GetCodedRules()
        {
            // Uses the first OmnisharpCodeActionProvider among the imported providers; with none,
            // the result is an empty array.
            return _codeActionProvider.OfType<OmnisharpCodeActionProvider>().FirstOrDefault()?.CodeDiagnosticAnalyzerProviders.ToArray() ?? Array.Empty<DiagnosticAnalyzer>();
        }

#region IRuleLoader
        /// <summary>
        /// Each explicit IRuleLoader member forwards to the same-named method on the
        /// AnalyzerConfigurationService base.
        /// </summary>
        IReadOnlyCollection<Counter> IRuleLoader.GetCounters()
           => GetCounters();

        IReadOnlyCollection<Counter<T>> IRuleLoader.GetCounters<T>()
            => GetCounters<T>();

        IReadOnlyCollection<Metadata> IRuleLoader.GetMetadata()
            => GetMetadata();

        IReadOnlyCollection<Metadata<T>> IRuleLoader.GetMetadata<T>()
            => GetMetadata<T>();

        IReadOnlyCollection<Rule> IRuleLoader.GetRules()
            => GetRules();

        IReadOnlyCollection<Rule<T>> IRuleLoader.GetRules<T>()
            => GetRules<T>();
#endregion
    }

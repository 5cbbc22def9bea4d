/*
 * Scans the bin Rules folder and an optional extra folder for assemblies. It creates each public
 * concrete class that implements IRegisterAnalyzerConfiguration and initializes it with the design
 * API's analyzer configuration service. Scan flags guarded by a lock stop repeat analyses from
 * loading the same folder twice, and changing the extra folder or filter re-arms that folder's
 * scan. The design API is built lazily on first use, and rule, counter and metadata queries go to
 * the AnalyzerConfigurationService base.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Reflection;
using System.Threading;
using Microsoft.CodeAnalysis.Diagnostics;
using OmniSharp.Services;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Analyzer.Shared.Service;
using UiPath.Shared;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows;
using Exception = System.Exception;
using IRule = UiPath.Analyzer.Shared.Interfaces.IRule;

namespace UiPath.Studio.Analyzer.Rules.Loading;

public sealed class LocalAnalyzerRuleLoader : AnalyzerConfigurationService, ILocalRuleLoader
{
    private readonly object _sync = new();
    private readonly Lazy<IWorkflowDesignApi> _api;
    private readonly ILocalAnalyzerDirectoryAssemblyLoader _directoryLoader;
    private readonly IFileSystem _fileSystem;

    private string? _additionalRuleFolder;
    private string? _fileFilter;
    private bool _hasScannedBin;
    private bool _hasScannedExternal;
    private readonly IEnumerable<ICodeActionProvider> _codeActionProvider;

    public LocalAnalyzerRuleLoader(Func<IWorkflowDesignApi> apiFactory, ILocalAnalyzerDirectoryAssemblyLoader directoryLoader, IFileSystem fileSystem, [ImportMany] IEnumerable<ICodeActionProvider> codeActionProvider)
    {
        // The factory runs only when HasFeature or LoadRules first needs the API; the default Lazy
        // mode lets just one thread run it.
        _api = new Lazy<IWorkflowDesignApi>(() => apiFactory.Invoke());
        _directoryLoader = directoryLoader;
        _fileSystem = fileSystem;
        _codeActionProvider = codeActionProvider;
    }

    public override bool HasFeature(string name) => _api.Value.HasFeature(name);

    public void LoadRulesAndCounters(string profileKey)
    {
        List<Assembly> assemblyList = new();
        // Lock scanning of directories based on existing static counters / rules
        // So reruns of the analysis will not load rules again.
        lock (_sync)
        {
            if (!_hasScannedBin)
            {
                // The flag is set before scanning, so if GetBinFolderRules throws, later calls do
                // not retry the bin folder.
                _hasScannedBin = true;
                assemblyList.AddRange(RuleLoaderCommon.GetBinFolderRules(_fileSystem, _directoryLoader));
            }

            // The extra folder is scanned only when it is non-empty and has not been scanned yet
            // with the current folder and filter.
            if (!_hasScannedExternal && !string.IsNullOrEmpty(_additionalRuleFolder))
            {
                _hasScannedExternal = true;
                assemblyList.AddRange(RuleLoaderCommon.GetAdditionalRulesFolderAssembly(_additionalRuleFolder, _fileFilter,
                                                                               _fileSystem, _directoryLoader));
            }
        }

        // eliminate rule assemblies could be resulted from reanalysis
        assemblyList = assemblyList.Distinct().ToList();

        // Registration runs outside the lock, which guards only the scan flags and the collection
        // of assemblies.
        LoadRules(assemblyList);
    }

    private void LoadRules(List<Assembly> assemblyList)
    {
        foreach (var assemblyFile in assemblyList)
        {
            try
            {
                // The catch is per assembly: an error from GetExportedTypes or from one Initialize
                // skips the rest of that assembly, while other assemblies still load.
                var exportedTypes = assemblyFile.GetExportedTypes().Where(t => !t.IsAbstract && t.IsClass);
                foreach (var exportedType in exportedTypes)
                {
                    // CreateInstance gives null for types that do not implement the interface or
                    // fail to construct, and the null-conditional call skips those.
                    var registerAnalyzerConfiguration = CreateInstance<IRegisterAnalyzerConfiguration>(exportedType);
                    registerAnalyzerConfiguration?.Initialize(_api.Value.WorkflowAnalyzerConfigService);
                }
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }
    }

    private T? CreateInstance<T>(Type exportedType) where T : class
    {
        // Checking assignability first keeps unrelated classes from being constructed; a type with
        // no public parameterless constructor throws inside Activator, which is logged, and null
        // is returned.
        if (typeof(T).IsAssignableFrom(exportedType))
        {
            try
            {
                if (Activator.CreateInstance(exportedType) is T instance)
                {
                    return instance;
                }
            }
            catch (Exception e)
            {
                Trace.TraceError($"{nameof(LocalAnalyzerRuleLoader)}.{nameof(CreateInstance)}: {e.Message}");
            }
        }

        return null;
    }
        
    public void SetAdditionalRuleFolder(string additionalRuleFolder, string? fileFilter = null)
    {
        // The flag stays true only if both folder and filter match the previous values; for
        // example, the same folder with a different filter sets it false, so the next
        // LoadRulesAndCounters scans again.
        _hasScannedExternal &= additionalRuleFolder == _additionalRuleFolder && fileFilter == _fileFilter;
        _additionalRuleFolder = additionalRuleFolder;
        _fileFilter = fileFilter;
    }

    public DiagnosticAnalyzer[] GetCodedRules()
    {
        // Uses the first OmnisharpCodeActionProvider among the imported providers; with none, the
        // result is an empty array.
        return _codeActionProvider.OfType<OmnisharpCodeActionProvider>().FirstOrDefault()?.CodeDiagnosticAnalyzerProviders.ToArray() ?? Array.Empty<DiagnosticAnalyzer>();
    }

    public void Dispose()
    {
        // Only the directory loader is disposed; the scan flags stay set.
        _directoryLoader.Dispose();
    }

    #region IRuleLoader implementation
    /// <summary>
    /// Each explicit IRuleLoader member forwards to the same-named method on the
    /// AnalyzerConfigurationService base.
    /// </summary>
    IReadOnlyCollection<Counter> IRuleLoader.GetCounters()
        => GetCounters();

    IReadOnlyCollection<Counter<T>> IRuleLoader.GetCounters<T>() where T : class
        => GetCounters<T>();

    IReadOnlyCollection<Metadata> IRuleLoader.GetMetadata()
        => GetMetadata();

    IReadOnlyCollection<Metadata<T>> IRuleLoader.GetMetadata<T>() where T : class
        => GetMetadata<T>();

    IReadOnlyCollection<Rule> IRuleLoader.GetRules()
        => GetRules();

    IReadOnlyCollection<Rule<T>> IRuleLoader.GetRules<T>() where T : class
        => GetRules<T>();
    #endregion IRuleLoader implementation
}

// Stand-in for the analyzer's service and callback contracts (UiPath.Analyzer.Shared) that the designer calls
// over the named pipe.
using UiPath.Analyzer.Shared.Args;
using UiPath.Analyzer.Shared.Governance.Models;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Analyzer.Shared;

/// <summary>Rule settings and analysis runs.</summary>
public interface IWorkflowAnalyzerCore
{
    Task SetRulesFilters(GovernanceRulesConfig rulesConfig, List<string> ruleFilters);
    Task<IReadOnlyCollection<ConfigurationEntry>> GetRules();
    Task<bool> NotifyConfigurationChanged();
    Task UpdateRules(IReadOnlyCollection<ConfigurationEntry> entries);
    Task SaveRules();
    Task SetAdditionalRuleFolder(string additionalRuleFolder, string fileFilter = null);
    Task SetCustomRuleConfigFilePath(string configFilePath);
    Task CancelAll();
    Task<bool> AnalyzeFiles(ProjectWorkItem projectWorkItem);
    Task<bool> AnalyzeProject(ProjectWorkItem projectWorkItem);
    Task<bool> ValidateProject(ProjectWorkItem projectWorkItem);
    Task<bool> AnalyzeProjectDefinition(ProjectWorkItem projectWorkItem);
}

/// <summary>The service the analyzer process serves.</summary>
public interface IWorkflowAnalyzer : IWorkflowAnalyzerCore, IIpcHandshake
{
    Task Shutdown();
    /// <summary>Loads the activity and rule assemblies at <paramref name="paths"/> and the rules for the profile; returns before the load ends.</summary>
    Task LoadAssembliesAndConfiguration(string[] paths, string profileKey, bool hasSettings);
    Task ReloadConfiguration();
}

/// <summary>What the analyzer sends back to the client during a run.</summary>
public interface IWorkflowAnalyzerCallback
{
    Task<bool> SendMessage(AnalyzerMessage message);
    Task<bool> SendMessages(AnalyzerMessage[] messages);
    Task<bool> SendMetadataMessage(AnalyzerMetadataMessage message);
    Task<bool> SendMetadataMessages(AnalyzerMetadataMessage[] messages);
    Task JobCompleted(WorkItem item);
    Task WorkCompleted(bool isValid);
}

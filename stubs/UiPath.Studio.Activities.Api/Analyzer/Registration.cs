// Stand-in for the analyzer SDK's registration points: a rule package implements IRegisterAnalyzerConfiguration
// and adds its inspectors to the service it is handed.
using UiPath.Api;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Activities.Api.Analyzer;

public interface IAnalyzerConfigurationService : IHasFeature
{
    void AddRule<T>(Rule<T> rule) where T : IInspectionObject;
    void AddCounter<T>(Counter<T> counter) where T : IInspectionObject;
    void AddMetadata<T>(Metadata<T> metadata) where T : IInspectionObject;
    /// <summary>The profile the rules are loaded for.</summary>
    string ActiveProfile { get; }
}

public interface IRegisterAnalyzerConfiguration
{
    void Initialize(IAnalyzerConfigurationService workflowAnalyzerConfigService);
}

public interface IResult
{
    bool HasErrors { get; }
    ICollection<string> Messages { get; }
}

/*
 * Declares the entry point for analysis. File analysis, project analysis, project-definition
 * analysis and file validation each take a ProjectWorkItem and complete with a bool. Callers can
 * also register analyzer callbacks, cancel all work and announce configuration changes.
 */
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;

namespace UiPath.Workflow.Analyzer.Execution.Interfaces
{
    public interface IAnalyzerExecutionManager
    {
        void AddAnalyzerCallback(IWorkflowAnalyzerCallback analyzerCallback);
        Task<bool> AnalyzeFiles(ProjectWorkItem projectWorkItem);
        Task<bool> AnalyzeProject(ProjectWorkItem projectWorkItem);
        Task<bool> AnalyzeProjectDefinition(ProjectWorkItem projectWorkItem);
        Task<bool> ValidateFiles(ProjectWorkItem projectWorkItem);
        void CancelAll();
        void OnConfigurationChanged();
    }
}

// Stand-in for the coded-workflow analyzer libraries: the providers of Roslyn analyzers whose rules the analyzer
// lists, and the parser of a project's coded sources, which the analyzer registers but does not call here.
using Microsoft.CodeAnalysis.Diagnostics;

namespace OmniSharp.Services
{
    public interface ICodeActionProvider
    {
    }
}

namespace UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows
{
    public sealed class OmnisharpCodeActionProvider : OmniSharp.Services.ICodeActionProvider
    {
        public OmnisharpCodeActionProvider(IEnumerable<DiagnosticAnalyzer> codeDiagnosticAnalyzerProviders)
            => CodeDiagnosticAnalyzerProviders = codeDiagnosticAnalyzerProviders.ToList();

        public IReadOnlyCollection<DiagnosticAnalyzer> CodeDiagnosticAnalyzerProviders { get; }
    }
}

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    public interface ICodedWorkflowsAnalyzerParser
    {
    }

    public sealed class CodedWorkflowsAnalyzerParser : ICodedWorkflowsAnalyzerParser
    {
    }
}

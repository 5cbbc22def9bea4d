using UiPath.Analyzer.Shared.Models;

namespace UiPath.Workflow.Analyzer.Service;

internal sealed class EstablishDataBaseConnectionService : IEstablishDataBaseConnectionService
{
    public void Connect(AnalyzerCliOptions options)
    {
    }
}

/*
 * Declares the setting up of a database connection from AnalyzerCliOptions.
 */
using UiPath.Analyzer.Shared.Models;

namespace UiPath.Workflow.Analyzer.Service
{
    internal interface IEstablishDataBaseConnectionService
    {
        void Connect(AnalyzerCliOptions options);
    }
}

/*
 * Lists the workflow analysis states: only Pending and Skipped are defined, with the explicit
 * values 0 and 1.
 */
namespace UiPath.Studio.Analyzer.Execution
{
    public enum WorkflowAnalysisStatus
    {
        Pending = 0,
        Skipped = 1,
    }
}

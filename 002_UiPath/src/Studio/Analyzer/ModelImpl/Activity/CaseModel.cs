/*
 * Holds the data for one switch case: its case expression text, its display name and the activity
 * it runs.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl.Activity
{
    internal class CaseModel : ICaseModel
    {
        public string CaseExpression { get; set; }
        public string DisplayName { get; set; }
        public IActivityModel Activity { get; set; }
    }
}

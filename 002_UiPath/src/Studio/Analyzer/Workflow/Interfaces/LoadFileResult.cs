/*
 * The outcome of loading one workflow file: the root DynamicActivity, the file name, an error flag
 * and messages. Messages starts as an empty list so loaders can append to it directly.
 */
using System.Activities;
using System.Collections.Generic;
using UiPath.Studio.Activities.Api.Analyzer;

namespace UiPath.Studio.Analyzer.Workflow.Interfaces
{
    internal class LoadFileResult : IResult
    {
        public DynamicActivity RootActivity { get; set; }
        public string FileName { get; set; }
        public bool HasErrors { get; set; }
        public ICollection<string> Messages { get; set; } = new List<string>();
    }
}

/*
 * The outcome of turning a loaded workflow into an IWorkflowModel, with an error flag and a
 * message list that starts empty.
 */
using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Activities.Api.Analyzer;

namespace UiPath.Studio.Analyzer.Workflow.Interfaces
{
    internal class ParserResult : IResult
    {
        public bool HasErrors { get; set; }
        public ICollection<string> Messages { get; set; } = new List<string>();
        public IWorkflowModel WorkflowModel { get; set; }
    }
}

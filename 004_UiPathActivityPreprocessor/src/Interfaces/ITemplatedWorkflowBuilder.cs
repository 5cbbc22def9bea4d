using System.Xml;
using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.ActivityPreprocessor.Interfaces;

public interface ITemplatedWorkflowBuilder
{
    /// <summary>The workflow merged into the template, as a new document.</summary>
    XmlDocument Build(IWorkflowDocument workflow, IWorkflowDocument template);
}

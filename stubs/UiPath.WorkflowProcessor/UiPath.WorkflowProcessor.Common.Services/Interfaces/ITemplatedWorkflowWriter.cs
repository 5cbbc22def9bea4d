// Stand-in for the workflow-processor services (UiPath.WorkflowProcessor.Common.Services.Interfaces).
using System.Xml;

namespace UiPath.WorkflowProcessor.Common.Services.Interfaces;

/// <summary>Writes a workflow merged into its execution template.</summary>
public interface ITemplatedWorkflowWriter
{
    void Write(XmlDocument templatedWorkflow, string path);
}

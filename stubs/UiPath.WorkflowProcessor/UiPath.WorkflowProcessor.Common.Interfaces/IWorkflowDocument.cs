// Stand-in for the workflow-processor document contract (UiPath.WorkflowProcessor.Common.Interfaces).
using System.Xml;

namespace UiPath.WorkflowProcessor.Common.Interfaces;

/// <summary>A workflow file of a project: its path relative to the project, its full path and, for XAML, its XML.</summary>
public interface IWorkflowDocument
{
    string DocumentPath { get; }

    string DocumentAbsolutePath { get; }

    XmlDocument Document { get; }
}

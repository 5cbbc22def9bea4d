// Stand-in for the workflow-processor document model (UiPath.WorkflowProcessor.Common.Preprocessing).
using System.Xml;
using UiPath.Studio.CodedWorkflow.Shared.Utils;
using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.WorkflowProcessor.Common.Preprocessing;

/// <summary>A workflow file of a project; a XAML file is read as XML, a coded source file is not read.</summary>
public class WorkflowDocument : IWorkflowDocument
{
    public WorkflowDocument(string projectDirectory, string documentPath)
    {
        DocumentAbsolutePath = Path.GetFullPath(Path.Combine(projectDirectory, documentPath));
        DocumentPath = Path.GetRelativePath(Path.GetFullPath(projectDirectory), DocumentAbsolutePath);
        if (!CodeSourceParseUtil.IsCodeSourceFile(documentPath))
        {
            Document = new XmlDocument();
            Document.Load(DocumentAbsolutePath);
        }
    }

    public string DocumentPath { get; }

    public string DocumentAbsolutePath { get; }

    public XmlDocument Document { get; }
}

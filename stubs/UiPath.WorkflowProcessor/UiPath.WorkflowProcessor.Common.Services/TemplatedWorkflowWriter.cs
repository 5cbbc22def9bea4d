// Stand-in for the workflow-processor services (UiPath.WorkflowProcessor.Common.Services).
using System.IO.Abstractions;
using System.Text;
using System.Xml;
using UiPath.WorkflowProcessor.Common.Services.Interfaces;

namespace UiPath.WorkflowProcessor.Common.Services;

/// <summary>Writes the merged workflow as indented UTF-8 XML, creating its folder.</summary>
public class TemplatedWorkflowWriter : ITemplatedWorkflowWriter
{
    private readonly IFileSystem _fileSystem;

    public TemplatedWorkflowWriter(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    public void Write(XmlDocument templatedWorkflow, string path)
    {
        _fileSystem.Directory.CreateDirectory(_fileSystem.Path.GetDirectoryName(path));
        using var stream = _fileSystem.File.Create(path);
        using var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) });
        templatedWorkflow.Save(writer);
    }
}

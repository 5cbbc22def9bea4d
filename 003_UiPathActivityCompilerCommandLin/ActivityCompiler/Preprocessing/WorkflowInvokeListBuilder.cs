using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xaml;
using System.Xml;
using UiPath.Studio.CodedWorkflow.Shared.Utils;
using UiPath.WorkflowProcessor.Common.Interfaces;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.Common.Preprocessing;

namespace UiPath.ActivityCompiler.Preprocessing
{
    /// <summary>
    /// Builds the list of workflow documents to compile from paths relative to the project folder: XAML
    /// workflows are read as XML; a coded (.cs) entry is listed only when it is one of the project's source
    /// files. With the legacy InvokeWorkflowFile processing on, the workflows that a listed workflow invokes
    /// by a literal file name are listed as well.
    /// </summary>
    public class WorkflowInvokeListBuilder
    {
        private readonly string _projectDirectory;
        private readonly bool _followInvokedWorkflows;

        public WorkflowInvokeListBuilder(string projectDirectory, string libraryName, string rootCategory,
            XamlSchemaContext schemaContext, string[] privateActivities, bool enableRunInIsolation, bool invokeWorkflowProcessing)
        {
            _projectDirectory = projectDirectory;
            _followInvokedWorkflows = enableRunInIsolation || invokeWorkflowProcessing;
        }

        /// <summary>
        /// The documents of <paramref name="entries"/>, each once. The two flags say whether the list serves as the
        /// mapper entries and as the workflows to compile; both are built the same way.
        /// </summary>
        public IEnumerable<IWorkflowDocument> BuildList(LoggingScope scope, IEnumerable<string> entries, IEnumerable<string> sourceFiles,
            bool pathToCompileMapperEntries, bool pathToCompileWorkflows)
        {
            var codedSources = new HashSet<string>(sourceFiles.Select(FullPath), StringComparer.OrdinalIgnoreCase);
            var listed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var result = new List<IWorkflowDocument>();
            var pending = new Queue<string>(entries);
            while (pending.Count > 0)
            {
                var path = FullPath(pending.Dequeue());
                var isCoded = CodeSourceParseUtil.IsCodeSourceFile(path);
                if (!listed.Add(path) || (isCoded && !codedSources.Contains(path)))
                {
                    continue;
                }

                var document = new WorkflowDocument(_projectDirectory, path);
                result.Add(document);
                scope.Logger.WriteLine($"Listed {document.DocumentPath}", Categories.Preprocessing);
                if (_followInvokedWorkflows && !isCoded)
                {
                    foreach (var invoked in InvokedWorkflows(document.Document))
                    {
                        pending.Enqueue(invoked);
                    }
                }
            }

            return result;
        }

        private string FullPath(string path) => Path.GetFullPath(Path.Combine(_projectDirectory, path));

        private IEnumerable<string> InvokedWorkflows(XmlDocument document)
        {
            return document.GetElementsByTagName("*").Cast<XmlElement>()
                .Where(e => e.LocalName == "InvokeWorkflowFile")
                .Select(e => e.GetAttribute("WorkflowFileName"))
                .Where(name => name.Length > 0 && !name.StartsWith("[") && File.Exists(FullPath(name)))
                .ToList();
        }
    }
}

using System.Collections.Generic;

namespace UiPath.ActivityCompiler.CompilerV2
{
    /// <summary>The class a workflow compiles to: its name and its arguments, read from the workflow's XAML.</summary>
    internal class WorkflowClass
    {
        public string DocumentPath { get; init; }
        public string Namespace { get; init; }
        public string Name { get; init; }
        public string FullName => Namespace + "." + Name;
        public string Category { get; init; }
        public bool IsPrivate { get; init; }

        /// <summary>The namespaces the workflow's expressions import (TextExpression.NamespacesForImplementation).</summary>
        public List<string> Usings { get; init; }
        public List<WorkflowArgument> Arguments { get; } = new();
    }

    /// <summary>A member of x:Members: its direction (none for a plain property), C# type and initializer (none when it has no default).</summary>
    internal record WorkflowArgument(string Name, string Direction, string Type, string Initializer);
}

using System.Collections.Generic;
using UiPath.ActivityCompiler.CompilerV2;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityCompiler.Interfaces
{
    public interface ICompiler
    {
        /// <summary>The C# sources generated from the workflows, by file name.</summary>
        IReadOnlyDictionary<string, string> GenerateSources(LoggingScope scope, CompilationDependencies dependencies);

        void SourceWriter(LoggingScope scope, string outputFolder, IReadOnlyDictionary<string, string> sources);

        /// <summary>Compiles the coded source files against the dependencies; nothing is written yet.</summary>
        IEnumerable<CompiledAssembly> CompileSources(LoggingScope scope, CompilationDependencies dependencies);

        void AssemblyWriter(LoggingScope scope, IEnumerable<CompiledAssembly> assemblies);

        /// <summary>Compiles the workflows into the library and writes it.</summary>
        IEnumerable<CompiledAssembly> Compile(LoggingScope scope, CompilationDependencies dependencies);
    }
}

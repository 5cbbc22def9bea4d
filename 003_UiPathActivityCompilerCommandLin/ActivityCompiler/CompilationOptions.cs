/*
 * Settable switches read by Compiler and WorkflowSourceGenerator. Several readers fall back when a
 * string is null: ActivitiesRootCategory and ProjectNameOriginal fall back to LibraryName, and
 * TemporarySourceFilesFolder to OutputFolder.
 */
using System.Collections.Generic;

namespace UiPath.ActivityCompiler
{
    /// <summary>
    /// What one compilation builds and how; filled from the command-line options.
    /// </summary>
    public class CompilationOptions
    {
        public string LibraryName { get; set; }
        public string PathToCompile { get; set; }
        public string OutputFolder { get; set; }
        /// <summary>
        /// Matched case-insensitively after slash normalization; a matching workflow's class is
        /// generated internal.
        /// </summary>
        public IEnumerable<string> PrivateActivities { get; set; }
        public bool NeedsCurrentWorkingDirectoryResolve { get; set; }
        public string Version { get; set; }
        public string UICultureCode { get; set; }
        public string ActivitiesRootCategory { get; set; }
        /// <summary>
        /// Only "C#", in any case, together with CompileExpressions, lets bracketed defaults into
        /// the generated code.
        /// </summary>
        public string ExpressionLanguage { get; set; }
        public bool IgnoreXamlViewNodes { get; set; }
        public bool CompileExpressions { get; set; }
        public bool EmbedMapperFunction { get; set; }
        public bool InvokeWorkflowProcessing { get; set; }
        public string ContentFolderRelativePath { get; set; }
        public bool AddActivitiesMetadata { get; set; }
        /// <summary>
        /// Gives each workflow its own assembly and turns off both the mapper and the metadata
        /// resource.
        /// </summary>
        public bool SplitCompilation { get; set; }
        public bool ReadyToRun { get; set; }
        public bool UseCompilerV3 { get; set; }
        public bool IsWebApp { get; set; }
        public IEnumerable<string> SourceFiles { get; set; }
        /// <summary>
        /// Switches to Debug optimization and emits a portable PDB.
        /// </summary>
        public bool DebuggableSources { get; set; }
        public string TemporarySourceFilesFolder { get; set; }
        /// <summary>
        /// Base for relative SourceFiles; when null, they resolve against the current directory.
        /// </summary>
        public string ProjectDirectory { get; set; }
        public IEnumerable<string> OutOfBandReferences { get; set; }
        public bool GenerateBindings { get; set; }
        public bool GenerateSourcesForDebug { get; set; }
        public bool CompileLongStringsToResources { get; set; }
        public bool CompileAllExpressionsToSingleAssembly { get; set; }
        public string ProjectNameOriginal { get; set; }
    }
}

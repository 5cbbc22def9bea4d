/*
 * Defines the command-line verbs and their options. The run verb carries every compilation
 * setting, while the studio verb only points at a file that holds those settings.
 * CompilationPrerequisitesUtils copies the run options into CompilationOptions. It also uses
 * several of them directly to load dependencies and build workflow lists, and there some flags
 * combine rather than act alone.
 */
using System.Collections.Generic;
using CommandLine;

namespace UiPath.ActivityCompiler.CommandLine.Options
{
    // Initial values repeat the parser's defaults, for options read from a file that leaves them out.
    [Verb(CommandLineVerbs.Run)]
    public class CommandLineOptions
    {
        /// <summary>
        /// Also the fallback for the activities root category when that is blank, and for
        /// ProjectNameOriginal when it is omitted.
        /// </summary>
        [Option('l', "libraryName", Required = true, HelpText = "The name of the library that will be built.")]
        public string LibraryName { get; set; }

        [Option('p', "projectDirectory", Required = true, HelpText = "Path to the root of the UiPath project folder.")]
        public string ProjectDirectory { get; set; }

        /// <summary>
        /// Expanded by WorkflowInvokeListBuilder.BuildList into the mapper entries of the
        /// compilation prerequisites.
        /// </summary>
        [Option('E', "mapperEntries", Required = false, Default = new string[] { }, HelpText = "Workflows to be added as entries in the mapper file.")]
        public IEnumerable<string> MapperEntries { get; set; }

        /// <summary>
        /// Expanded the same way into the workflows to compile; those documents are later scanned
        /// for XAML assembly references to load.
        /// </summary>
        [Option('F', "workflowsToCompile", Required = false, Default = new string[] { }, HelpText = "Workflows to be compiled from the project directory.")]
        public IEnumerable<string> WorkflowsToCompile { get; set; }

        [Option('o', "outputFolder", Required = true, HelpText = "Path to the output folder (needs to exist).")]
        public string OutputFolder { get; set; }

        /// <summary>
        /// Passed to AssemblyResolver.LoadDependencies, and the loaded assemblies become the fixed
        /// assembly range of the prerequisites.
        /// </summary>
        [Option('d', "dependencies", Required = false, Default = new string[] { }, HelpText = "Full path to dependencies assemblies separated by space.")]
        public IEnumerable<string> Dependencies { get; set; }

        /// <summary>
        /// Converted to an array and handed to WorkflowInvokeListBuilder, and also copied into
        /// CompilationOptions.
        /// </summary>
        [Option('e', "privateActivities", Required = false, Default = new string[] { }, HelpText = "List of relative file paths of activities to be published.")]
        public IEnumerable<string> PrivateActivities { get; set; }

        [Option('w', "outputVersion", Required = true, HelpText = "Version of the output library.")]
        public string Version { get; set; }

        /// <summary>
        /// Defaults to true; the paired option below overrides it, since GenerateCompilationOptions
        /// yields false whenever NoNeedsCurrentWorkingDirectoryResolve is set.
        /// </summary>
        [Option('n', "needsCwdResolve", Default = true, Required = false, HelpText = "Set this property to true if your project includes external resource files, such as .csv, .png, etc, to resolve the directory of these files at runtime.")]
        public bool NeedsCurrentWorkingDirectoryResolve { get; set; } = true;

        /// <summary>
        /// Wins over needsCwdResolve: with both set, the compilation option becomes false; with
        /// neither set, it stays true.
        /// </summary>
        [Option('j', "no-needsCwdResolve", Default = false, Required = false, HelpText = "Set this property to true if your project doesn't include external resource files, such as .csv, .png, etc, to resolve the directory of these files at runtime.")]
        public bool NoNeedsCurrentWorkingDirectoryResolve { get; set; }

        [Option('u', "uiCultureCode", Default = "", Required = false, HelpText = "UI culture code used to localize compiler messages.")]
        public string UICultureCode { get; set; } = "";

        /// <summary>
        /// When null or whitespace, the list-building stage overwrites it with LibraryName before
        /// it creates the WorkflowInvokeListBuilder.
        /// </summary>
        [Option('r', "rootCategory", Default = null, Required = false, HelpText = "The root category of all the activities.")]
        public string ActivitiesRootCategory { get; set; }

        [Option('L', "expressionLanguage", Default = "VB", Required = false, HelpText = "The language in which the expressions are written. Supported values: C#, VB")]
        public string ExpressionLanguage { get; set; } = "VB";

        [Option('C', "compileExpressions", Default = true , Required = false, HelpText = "True to compile ahead of time the expressions from activities.")]
        public bool CompileExpressions { get; set; } = true;

        /// <summary>
        /// Decides whether the source files and the split flag reach the workflow list builder, and
        /// is one of four conditions for generating bindings.
        /// </summary>
        [Option('m', "embedMapperFunction", Default = false, Required = false, HelpText = "Embed mapper function in the output assembly for Activity retrieval.")]
        public bool EmbedMapperFunction { get; set; }

        /// <summary>
        /// Passed to the list builder as its last argument, and copied into CompilationOptions.
        /// </summary>
        [Option('i', "invokeWfProcessing", Default = false, Required = false, HelpText = "If enabled, it will enable special processing for InvokeWorkflow. Used for legacy projects.")]
        public bool InvokeWorkflowProcessing { get; set; }

        [Option('R', "readyToRun", Default = false, Required = false, HelpText = "Optimize generated assemblies to reduce JIT compilation at runtime.")]
        public bool ReadyToRun { get; set; }

        [Option('f', "contentFolderRelativePath", Default = "", Required = false, HelpText = "Content folder relative path for libraries.")]
        public string ContentFolderRelativePath { get; set; } = "";
        
        [Option('z', "enableRunInIsolationWorkflows", Default = false, Required = false, HelpText = "If enabled, it will enable special processing for InvokeWorkflow. Used for legacy projects.")]
        public bool EnableRunInIsolationWorkflows { get; set; }

        [Option('a', "addActivitiesMetadata", Default = false, Required = false, HelpText = "Add activities metadata json.")]
        public bool AddActivitiesMetadata { get; set; }

        /// <summary>
        /// When the mapper function is embedded, this turns off the two library-project flags
        /// passed to BuildList; when set, it also turns off bindings generation.
        /// </summary>
        [Option('S', "enableSplitCompilation", Default = false, Required = false, HelpText = "If enabled, will compile each workflow into its own file.")]
        public bool EnableSplitCompilation { get; set; }

        /// <summary>
        /// Also selects the AssemblyResolver mode, and when set it prevents bindings generation.
        /// </summary>
        [Option('v', "useCompilerV3", Default = false, Required = false, HelpText = "The compiler to use. True for using v3 compiler. v2 compiler is the default")]
        public bool UseCompilerV3 { get; set; }

        [Option('A', "isWebApp", Default = false, Required = false, HelpText = "True if the project is a WebApp")]
        public bool IsWebApp { get; set; }

        [Option('P', "ignoreXamlViewNodes", Default = false, Required = false, HelpText = "Enable ignoring view specific information from xamls.")]
        public bool IgnoreXamlViewNodes { get; set; }

        /// <summary>
        /// Given to the workflow list builder only when the mapper function is embedded; otherwise
        /// an empty list goes there, though CompilationOptions still receives these files.
        /// </summary>
        [Option('s', "sourceFiles", Required = false, Default = new string[] { }, HelpText = "Source files.")]
        public IEnumerable<string> SourceFiles { get; set; }

        [Option('D', "debuggableSources", Default = false, Required = false, HelpText = "Compiles sources with debug information.")]
        public bool DebuggableSources { get; set; }

        [Option('G', "generateSources", Default = false, Required = false, HelpText = "Generates only file sources from xamls for api generation.")]
        public bool GenerateSources { get; set; }

        [Option('T', "temporarySourceFilesFolder", Default = null, Required = false, HelpText = "Absolute path to the folder containing temporary source files.")]
        public string TemporarySourceFilesFolder { get; set; }

        [Option('b', "OutOfBandReferences", Required = false, Default = new string[] { }, HelpText = "AssemblyReferences to be included by default as AssemblyReference (i.e: GlobalVariables assembly)")]
        public IEnumerable<string> OutOfBandReferences { get; set; }

        /// <summary>
        /// Bindings are generated only when this path is non-empty, the mapper function is
        /// embedded, and neither the v3 compiler nor split compilation is enabled.
        /// </summary>
        [Option('B', "BindingsFilePath", Required = false, Default = null, HelpText = "Content used for bindings generation, if applicable.")]
        public string BindingsFilePath { get; set; }

        [Option('g', "GenerateSourcesForDebug", Required = false, Default = false, HelpText = "Generate txt files with code from activity syntax trees.")]
        public bool GenerateSourcesForDebug { get; set; }

        [Option('y', "compileLongStrigsToResources", Required = false, Default = false, HelpText = "When on, strings longer than LongStringLength will be compiled as embedded resource files")]
        public bool CompileLongStrigsToResources { get; set; }

        [Option('X', "compileAllExpressionsToSingleAssembly", Required = false, Default = false, HelpText = "When enabled, full compilation generates a single assembly for all workflow expressions")]
        public bool CompileAllExpressionsToSingleAssembly { get; set; }

        /// <summary>
        /// When omitted, GenerateCompilationOptions uses LibraryName instead.
        /// </summary>
        [Option('N', "projectNameOriginal", Required = false, HelpText = "The original name of the project that will be built.")]
        public string ProjectNameOriginal { get; set; }
    }

    /// <summary>
    /// Takes only the path to a file that holds the compilation options.
    /// </summary>
    [Verb(CommandLineVerbs.Studio)]
    public class StudioOptions
    {
        [Option('o', "optionsFile", Required = true, HelpText = "Path to the compilation options file.")]
        public string OptionsFile { get; set; }
    }

    /// <summary>
    /// Verb names used by the Verb attributes above, so the two option classes are tied to these
    /// constants.
    /// </summary>
    public static class CommandLineVerbs
    {
        public const string Studio = "studio";
        public const string Run = "run";
    }
}

/*
 * Runs the activity compiler's command line end to end on a temporary project that holds two XAML
 * workflows and one coded C# source. Each test passes its arguments to Program.RunCompiler through
 * a fresh service locator and captures the console text. It then checks the exit code, the log
 * text, and the assemblies or sources written to the output folder. Produced assemblies are loaded
 * into new collectible load contexts, and their generated types are inspected by reflection.
 * Dispose deletes the whole temporary folder.
 */
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Loader;
using UiPath.ActivityCompiler.CommandLine;
using UiPath.ActivityCompiler.Properties;
using UiPath.Studio.App.ServiceLocator;
using UiPath.WorkflowProcessor.Common.Logging;
using Registry = UiPath.ActivityCompiler.CommandLine.Configuration.ServiceRegistry;

namespace UiPath.ActivityCompiler.CommandLine.Tests;

// One class: the runs share the console and the logger's output mode, so they must not overlap.
public sealed class CommandLineCompilerTests : IDisposable
{
    /// <summary>
    /// The this:Main.in_Name attribute gives the string input argument the default "World", and
    /// out_Items is a List of Int32. The tests expect both to become typed properties of the
    /// generated Main type.
    /// </summary>
    private const string MainXaml = """
        <Activity x:Class="Main" this:Main.in_Name="World"
          xmlns="http://schemas.microsoft.com/netfx/2009/xaml/activities"
          xmlns:scg="clr-namespace:System.Collections.Generic;assembly=System.Private.CoreLib"
          xmlns:this="clr-namespace:" xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
          <x:Members>
            <x:Property Name="in_Name" Type="InArgument(x:String)" />
            <x:Property Name="out_Items" Type="OutArgument(scg:List(x:Int32))" />
          </x:Members>
          <Sequence />
        </Activity>
        """;

    /// <summary>
    /// The in/out Double argument defaults to the expression [1.5 * 2]. The options-file test reads
    /// it back as 3.0, so that check only passes if the expression is compiled.
    /// </summary>
    private const string HelperXaml = """
        <Activity x:Class="Helper" this:Helper.io_Total="[1.5 * 2]" xmlns:this="clr-namespace:" xmlns="http://schemas.microsoft.com/netfx/2009/xaml/activities"
          xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
          <x:Members>
            <x:Property Name="io_Total" Type="InOutArgument(x:Double)" />
          </x:Members>
          <Sequence />
        </Activity>
        """;

    private readonly string _root = Path.Combine(Path.GetTempPath(), "ac-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// "Lib" plus the first 8 hex digits of a GUID, for example "Lib3f2a9c1b". It names both the
    /// assembly and the namespace of the generated types, so each test gets its own names.
    /// </summary>
    private readonly string _library = "Lib" + Guid.NewGuid().ToString("N")[..8];
    private readonly string _project;
    private readonly string _output;

    /// <summary>
    /// Helper goes under Sub so that its relative path "Sub/Helper.xaml" covers a nested workflow,
    /// and Greeter.cs is a coded source with no references. The output folder is not created here;
    /// the runs are left to create it.
    /// </summary>
    public CommandLineCompilerTests()
    {
        _project = Path.Combine(_root, "project");
        _output = Path.Combine(_root, "out");
        Directory.CreateDirectory(Path.Combine(_project, "Sub"));
        File.WriteAllText(Path.Combine(_project, "Main.xaml"), MainXaml);
        File.WriteAllText(Path.Combine(_project, "Sub", "Helper.xaml"), HelperXaml);
        File.WriteAllText(Path.Combine(_project, "Greeter.cs"), "namespace Coded { public class Greeter { public string Greet(string n) => \"Hello \" + n; } }");
    }

    public void Dispose() => Directory.Delete(_root, true);

    [Fact]
    public void Run_CompilesEachWorkflowIntoOneTypeWithItsArguments()
    {
        // "-w 1.2.3" becomes assembly version 1.2.3.0. Each workflow after -E becomes a type named
        // after its x:Class, placed in the library's namespace.
        var (exitCode, _) = Run("run", "-l", _library, "-p", _project, "-o", _output, "-w", "1.2.3", "-E", "Main.xaml", "Sub/Helper.xaml");

        Assert.Equal(0, exitCode);
        var assembly = Load(_library);
        Assert.Equal(new Version(1, 2, 3, 0), assembly.GetName().Version);
        var main = assembly.GetType($"{_library}.Main")!;
        Assert.Equal(typeof(string).FullName, main.GetProperty("in_Name")!.PropertyType.FullName);
        // Activator.CreateInstance needs a parameterless constructor, and the value read back
        // comes from the default set in MainXaml.
        Assert.Equal("World", main.GetProperty("in_Name")!.GetValue(Activator.CreateInstance(main)));
        // A closed generic's FullName carries its argument's assembly, as in
        // "List`1[[System.Int32, System.Private.CoreLib, ...]]". The first 47 characters run up to
        // the end of "System.Int32", so the check does not depend on that assembly's version.
        Assert.Equal("System.Collections.Generic.List`1[[System.Int32", main.GetProperty("out_Items")!.PropertyType.FullName![..47]);
        Assert.Equal(typeof(double).FullName, assembly.GetType($"{_library}.Helper")!.GetProperty("io_Total")!.PropertyType.FullName);
    }

    [Fact]
    public void Studio_CompilesFromOptionsFileWithJsonLogLines()
    {
        // Lists left out of the file (WorkflowsToCompile, OutOfBandReferences, ...) must not stop the run, and
        // left-out options keep the command line's defaults (CompileExpressions: the C# default is compiled).
        var optionsFile = Path.Combine(_root, "options.json");
        // In a $$ raw string, single braces stay literal JSON and {{...}} interpolates. Json()
        // quotes the paths and escapes any backslashes in them.
        File.WriteAllText(optionsFile, $$"""
            { "LibraryName": "{{_library}}", "ProjectDirectory": {{Json(_project)}}, "OutputFolder": {{Json(_output)}},
              "Version": "2.0.0", "MapperEntries": [ "Sub/Helper.xaml" ], "ExpressionLanguage": "C#" }
            """);

        // LogJsonMessages is static, so the finally block resets it and later runs log plain text
        // again.
        Logger.LogJsonMessages = true;
        try
        {
            var (exitCode, output) = Run("studio", "-o", optionsFile);

            Assert.Equal(0, exitCode);
            // Every non-empty captured line must parse as JSON on its own, so no plain text may
            // reach the console while JSON mode is on. A trailing '\r' is whitespace, which JSON
            // allows.
            Assert.All(output.Split('\n', StringSplitOptions.RemoveEmptyEntries), line => System.Text.Json.JsonDocument.Parse(line));
        }
        finally
        {
            Logger.LogJsonMessages = false;
        }

        var helper = Load(_library).GetType($"{_library}.Helper")!;
        // 3.0 is the value of 1.5 * 2 from HelperXaml, read from a fresh instance.
        Assert.Equal(3.0, helper.GetProperty("io_Total")!.GetValue(Activator.CreateInstance(helper)));
    }

    [Fact]
    public void GenerateSources_WritesOneSourcePerWorkflowAndNoAssembly()
    {
        // With -G the run writes one source per workflow, named "{library}.{class}.cs", and no
        // .dll file.
        var (exitCode, _) = Run("run", "-l", _library, "-p", _project, "-o", _output, "-w", "1.0.0", "-E", "Main.xaml", "Sub/Helper.xaml", "-G");

        Assert.Equal(0, exitCode);
        Assert.Contains("public global::System.String in_Name", File.ReadAllText(Path.Combine(_output, $"{_library}.Main.cs")));
        Assert.True(File.Exists(Path.Combine(_output, $"{_library}.Helper.cs")));
        Assert.Empty(Directory.GetFiles(_output, "*.dll"));
    }

    [Fact]
    public void CodedSources_AreCompiledAndTheWorkflowsCompiledAgainstThem()
    {
        // "-s Greeter.cs" compiles the coded source into "{library}.Coded.dll". Greeter.cs is also
        // listed after -E, so the mapper should know it.
        var (exitCode, _) = Run("run", "-l", _library, "-p", _project, "-o", _output, "-w", "1.0.0",
            "-s", "Greeter.cs", "-E", "Main.xaml", "Greeter.cs", "-m");

        Assert.Equal(0, exitCode);
        // The coded assembly is loaded into the same context first, so that the library's
        // reference to it resolves inside this context.
        var context = new AssemblyLoadContext(null, true);
        context.LoadFromAssemblyPath(Path.Combine(_output, _library + ".Coded.dll"));
        var library = context.LoadFromAssemblyPath(Path.Combine(_output, _library + ".dll"));
        var mapper = library.GetType($"{_library}.ActivityMapper")!.GetMethod("GetActivityType")!;
        // GetActivityType is static (invoked with a null target) and is keyed by the path given on
        // the command line. "Greeter.cs" maps to the coded type and "Main.xaml" to the generated
        // one.
        Assert.Equal("Coded.Greeter", ((Type)mapper.Invoke(null, new object[] { "Greeter.cs" })!).FullName);
        Assert.Equal($"{_library}.Main", ((Type)mapper.Invoke(null, new object[] { "Main.xaml" })!).FullName);
    }

    [Fact]
    public void NoWorkflowsAndNoSources_ExitsZeroAndWritesNothing()
    {
        // Directory.GetFileSystemEntries throws if the folder is missing, so the run must create
        // the output folder even when it has nothing to write into it.
        var (exitCode, _) = Run("run", "-l", _library, "-p", _project, "-o", _output, "-w", "1.0.0");

        Assert.Equal(0, exitCode);
        Assert.Empty(Directory.GetFileSystemEntries(_output));
    }

    /// <summary>
    /// Each case breaks one argument: the version "one.two", a project folder that does not exist,
    /// or a '|' in the library name. The expected text is built from the same resource strings, so
    /// the test holds in any UI culture.
    /// </summary>
    [Theory]
    [InlineData("version")]
    [InlineData("project")]
    [InlineData("library")]
    public void InvalidArgument_GivesTheValidatorMessageAndMinusOne(string invalid)
    {
        var missing = Path.Combine(_root, "missing");
        var (exitCode, output) = Run("run", "-l", invalid == "library" ? "Bad|Name" : _library, "-p", invalid == "project" ? missing : _project,
            "-o", _output, "-w", invalid == "version" ? "one.two" : "1.0.0");

        Assert.Equal(-1, exitCode);
        Assert.Contains(invalid switch
        {
            "version" => Resources.Program_ValidateVersion_Specified_version_is_invalid_,
            "project" => string.Format(Resources.Program_ValidateFolders_Specified_path_to_compile_invalid_, missing),
            _ => string.Format(Resources.Program_ValidateLibraryName_Invalid_characters_in_the_library_name_, "|"),
        }, output);
    }

    /// <summary>
    /// An undefined name in a coded source gives compiler error CS0103. The run returns -2, not the
    /// -1 used for argument errors, and the diagnostic id is logged.
    /// </summary>
    [Fact]
    public void NameThatDoesNotExist_GivesMinusTwo()
    {
        File.WriteAllText(Path.Combine(_project, "Bad.cs"), "namespace Coded { public class Bad { public int Get() => missingName; } }");

        var (exitCode, output) = Run("run", "-l", _library, "-p", _project, "-o", _output, "-w", "1.0.0", "-s", "Bad.cs");

        Assert.Equal(-2, exitCode);
        Assert.Contains("CS0103", output);
    }

    [Fact]
    public void BadArguments_GiveTheParseErrorsAndMinusOne()
    {
        // With only -l given, the required arguments are missing, so the parse-error header is
        // logged and the run returns -1.
        var (exitCode, output) = Run("run", "-l", _library);

        Assert.Equal(-1, exitCode);
        Assert.Contains(Resources.Program_ValidateArguments_InvalidArguments, output);
    }

    [Fact]
    public void BindingsFileThatFailsToLoad_IsLoggedAndCompilationGoesOn()
    {
        // The bindings file does not exist: the run logs that bindings code generation is disabled
        // and still builds the library with exit code 0.
        var (exitCode, output) = Run("run", "-l", _library, "-p", _project, "-o", _output, "-w", "1.0.0",
            "-E", "Main.xaml", "-m", "-B", Path.Combine(_root, "missing-bindings.json"));

        Assert.Equal(0, exitCode);
        Assert.Contains("Disabled bindings code generation", output);
        Assert.True(File.Exists(Path.Combine(_output, _library + ".dll")));
    }

    /// <summary>
    /// Console.Out is swapped for a StringWriter so that everything the program logs is captured,
    /// and the finally block restores it even when the run throws. Trace output goes to
    /// TextWriter.Null, and each run gets its own service locator, registered by the compiler's
    /// registry and disposed afterwards.
    /// </summary>
    private static (int ExitCode, string Output) Run(params string[] args)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            using var serviceLocator = ServiceLocator.New();
            Registry.Register(serviceLocator);
            var exitCode = Program.RunCompiler(new TextWriterTraceListener(TextWriter.Null), new LoggingScope("test"),
                serviceLocator.ResolveType<CommandLineCompiler>(), args);
            return (exitCode, output.ToString());
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    /// <summary>
    /// Each call uses a new context, so the file on disk is loaded even when an assembly of the
    /// same name was loaded earlier.
    /// </summary>
    private Assembly Load(string name)
        => new AssemblyLoadContext(null, true).LoadFromAssemblyPath(Path.Combine(_output, name + ".dll"));

    /// <summary>
    /// Gives a JSON string literal, for example C:\tmp becomes "C:\\tmp" including the quotes.
    /// </summary>
    private static string Json(string value) => System.Text.Json.JsonSerializer.Serialize(value);
}

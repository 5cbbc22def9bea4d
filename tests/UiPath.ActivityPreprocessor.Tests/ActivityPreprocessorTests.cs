/*
 * Each test writes an options file naming the project, its dependencies and lists of merge and
 * code-generation requests. It runs the preprocessor with -o pointing at that file, then checks
 * the exit code, the captured console text, and what appeared under .templates or .codegen in the
 * project. Console.Out is replaced in the constructor and restored in Dispose, so all runs within
 * one test append to the same writer. Workflow builds every XAML file from one template with
 * members, assembly references and a body.
 */
using System.Xml;
using UiPath.ActivityPreprocessor;
using UiPath.ActivityPreprocessor.CommandLine;
using UiPath.ActivityPreprocessor.CommandLine.Interfaces;
using UiPath.WorkflowProcessor.CommandLine.Common;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.ActivityPreprocessor.Tests;

// Runs the preprocessor as its Main does (the registry, IActivityPreprocessor, Program.RunPreprocessor) on a
// project made in a temporary folder: two workflows, one execution template, one code-generation request.
public sealed class ActivityPreprocessorTests : IDisposable
{
    private const string Activities = "http://schemas.microsoft.com/netfx/2009/xaml/activities";
    private const string Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

    /// <summary>
    /// CreateTempSubdirectory makes a new, uniquely named folder that starts with the given prefix.
    /// </summary>
    private readonly string _project = Directory.CreateTempSubdirectory("preprocessor").FullName;
    private readonly StringWriter _output = new();
    /// <summary>
    /// Field initializers run before the constructor body, so this holds the real console before
    /// the constructor replaces it.
    /// </summary>
    private readonly TextWriter _console = Console.Out;

    public ActivityPreprocessorTests()
    {
        Console.SetOut(_output);
        // Main and Template both declare in_Name, and they reference different assemblies. The
        // template's WorkflowPlaceholder sits inside TryCatch.Try, which is where the merge test
        // expects Main's body to go.
        Write("Main.xaml", Workflow("Main", "C#",
            """<x:Property Name="in_Name" Type="InArgument(x:String)" /><x:Property Name="out_Items" Type="OutArgument(scg:List(x:String))" />""",
            "<AssemblyReference>System.Xml</AssemblyReference>",
            """<Sequence DisplayName="Main body"><WriteLine Text="[in_Name]" /></Sequence>"""));
        Write("Flows/Process.xaml", Workflow("Process", "C#",
            """<x:Property Name="in_Count" Type="InArgument(x:Int32)" />""", "", """<Sequence DisplayName="Process body" />"""));
        Write("Template.xaml", Workflow("Template", "C#",
            """<x:Property Name="in_Name" Type="InArgument(x:String)" />""",
            "<AssemblyReference>System.Runtime</AssemblyReference>",
            """<TryCatch><TryCatch.Try><WorkflowPlaceholder /></TryCatch.Try></TryCatch>"""));
    }

    public void Dispose()
    {
        Console.SetOut(_console);
        Directory.Delete(_project, true);
    }

    [Fact]
    public void MergesEachWorkflowWithATemplateIntoItAndLeavesTheOthers()
    {
        // Only the request with a TemplateFilePath produces output, written to .templates under
        // the workflow's own relative path. Process has no template, so nothing is written for it.
        Assert.Equal(0, Run(Options(merge: """{ "WorkflowFilePath": "Main.xaml", "TemplateFilePath": "Template.xaml" }, { "WorkflowFilePath": "Flows/Process.xaml" }""")));

        var merged = new XmlDocument();
        merged.Load(Path.Combine(_project, ".templates", "Main.xaml"));
        var names = new XmlNamespaceManager(merged.NameTable);
        names.AddNamespace("a", Activities);
        names.AddNamespace("x", Xaml);
        Assert.Equal("Main", merged.DocumentElement.GetAttribute("Class", Xaml));
        Assert.Equal("Main body", merged.SelectSingleNode("/a:Activity/a:TryCatch/a:TryCatch.Try/a:Sequence/@DisplayName", names)?.Value);
        Assert.Null(merged.SelectSingleNode("//a:WorkflowPlaceholder", names));
        // in_Name, declared by both files, appears once, and out_Items comes from Main.
        Assert.Equal(["in_Name", "out_Items"], merged.SelectNodes("/a:Activity/x:Members/x:Property/@Name", names).Cast<XmlNode>().Select(n => n.Value));
        // The merged file holds both files' references: the template's System.Runtime first, then
        // Main's System.Xml.
        Assert.Equal(["System.Runtime", "System.Xml"], merged.SelectNodes("//a:TextExpression.ReferencesForImplementation//a:AssemblyReference", names).Cast<XmlNode>().Select(n => n.InnerText));
        Assert.False(File.Exists(Path.Combine(_project, ".templates", "Flows", "Process.xaml")));
    }

    [Fact]
    public void GeneratesATypedClassPerRequestInTheProjectNamespace()
    {
        // The project name "My Project.1" splits at the dot: "My Project" becomes "My_Project",
        // and "1" starts with a digit so it becomes "_1". This gives the namespace My_Project._1.
        Assert.Equal(0, Run(Options(codeGeneration: """{ "FilePath": "Main.xaml" }""")));

        var code = File.ReadAllText(Path.Combine(_project, ".codegen", "Main.cs"));
        Assert.Contains("namespace My_Project._1", code);
        Assert.Contains("public partial class Main", code);
        Assert.Contains("public global::System.String in_Name { get; set; }", code);
        Assert.Contains("public global::System.Collections.Generic.List<global::System.String> out_Items { get; set; }", code);
        // Only the input argument goes into the argument dictionary; the output out_Items does
        // not.
        Assert.Contains("[\"in_Name\"] = in_Name,", code);
        Assert.DoesNotContain("[\"out_Items\"]", code);
    }

    [Fact]
    public void EmptyOptionsWriteNothingAndArgumentOrFileErrorsFail()
    {
        // With empty request lists, only the original files and options.json remain. An ordinal
        // sort puts upper case before lower case, so "options.json" comes last.
        Assert.Equal(0, Run(Options()));
        Assert.Equal(["Flows", "Main.xaml", "Template.xaml", "options.json"], Directory.GetFileSystemEntries(_project).Select(Path.GetFileName).Order(StringComparer.Ordinal));

        Assert.Equal(-1, Run("run"));
        Assert.Contains("The arguments are not valid:", _output.ToString());

        // A missing options file fails with -1, and the message names the file.
        Assert.Equal(-1, Run("run", "-o", Path.Combine(_project, "missing.json")));
        Assert.Contains("missing.json", _output.ToString());
    }

    [Fact]
    public void ATemplateWithoutPlaceholderFails()
    {
        // A template without a placeholder fails before anything is written, so the .templates
        // folder is never created.
        Write("NoPlaceholder.xaml", Workflow("NoPlaceholder", "C#", "", "", "<Sequence />"));
        Assert.Equal(-1, Run(Options(merge: """{ "WorkflowFilePath": "Main.xaml", "TemplateFilePath": "NoPlaceholder.xaml" }""")));
        Assert.Contains("The execution template NoPlaceholder.xaml has no WorkflowPlaceholder element", _output.ToString());
        Assert.False(Directory.Exists(Path.Combine(_project, ".templates")));
    }

    private static int Run(params string[] args)
    {
        // Each run builds a new standalone service container, as the preprocessor's Main does, and
        // the trace listener is disposed after the run.
        var preprocessor = ActivityPreprocessorServiceFactory.CreateStandaloneActivityPreprocessor().ResolveType<IActivityPreprocessor>();
        using var tracer = new WorkflowProcessorConsoleTraceListener();
        return Program.RunPreprocessor(tracer, new LoggingScope("Test"), preprocessor, args);
    }

    /// <summary>
    /// The merge and codeGeneration texts are pasted inside the JSON arrays, so passing nothing
    /// gives empty lists. The single dependency is the Newtonsoft.Json assembly the test process
    /// already uses.
    /// </summary>
    private string[] Options(string merge = "", string codeGeneration = "")
    {
        var path = Path.Combine(_project, "options.json");
        File.WriteAllText(path, $$"""
            { "ProjectDirectory": "{{_project}}", "ProjectName": "My Project.1", "Language": "C#",
              "Dependencies": [ "{{typeof(Newtonsoft.Json.JsonConvert).Assembly.Location}}" ],
              "MergeRequests": [ {{merge}} ], "CodeGenerationRequests": [ {{codeGeneration}} ] }
            """);
        return ["run", "-o", path];
    }

    private void Write(string path, string content)
    {
        // Creates parent folders, so that paths such as "Flows/Process.xaml" can be written.
        Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_project, path)));
        File.WriteAllText(Path.Combine(_project, path), content);
    }

    /// <summary>
    /// The language goes in the ExpressionActivityEditor attribute. The scg and sco prefixes give
    /// members and references the List and Collection types, and the references land in
    /// TextExpression.ReferencesForImplementation, where the merge test reads them back.
    /// </summary>
    private static string Workflow(string name, string language, string members, string references, string body) => $"""
        <Activity x:Class="{name}" sap2010:ExpressionActivityEditor.ExpressionActivityEditor="{language}"
          xmlns="{Activities}" xmlns:x="{Xaml}"
          xmlns:sap2010="http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation"
          xmlns:scg="clr-namespace:System.Collections.Generic;assembly=System.Private.CoreLib"
          xmlns:sco="clr-namespace:System.Collections.ObjectModel;assembly=System.Private.CoreLib">
          <x:Members>{members}</x:Members>
          <TextExpression.ReferencesForImplementation>
            <sco:Collection x:TypeArguments="AssemblyReference">{references}</sco:Collection>
          </TextExpression.ReferencesForImplementation>
          {body}
        </Activity>
        """;
}

using System.Diagnostics;
using Newtonsoft.Json.Linq;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Analyzer.Configuration;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UiPath.Studio.Analyzer.Tests;

// The analyzer's rule jobs on the stand-in rules package its build copies into its Rules folder, through its
// registry, its service on a pipe of the test's own, and its executable. The user's rule configuration lives
// under the local application data folder, pointed at a temporary folder for each test.
public sealed class AnalyzerTests : IDisposable
{
    private readonly string _appData = Directory.CreateTempSubdirectory("analyzer").FullName;
    private readonly string _previousAppData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    private readonly List<IServiceLocator> _locators = [];

    public AnalyzerTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _appData);

    private string ConfigFile => Path.Combine(_appData, @"UiPath\Rules", "RuleConfig.json");

    public void Dispose()
    {
        _locators.ForEach(l => l.Dispose());
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousAppData);
        Directory.Delete(_appData, true);
    }

    [Fact]
    public void PrintsTheRulesOfEachProfileAndThenTheUsersFile()
    {
        var development = Print("-g");
        var business = Print("-g", "-k", "Business");

        Assert.Equal(["SA-DBP-001", "SA-DBP-002"], Ids(development, "Rules"));
        Assert.Equal(["SA-ANA-001"], Ids(development, "Counters"));
        Assert.Equal(["SA-DBP-002", "SA-PRJ-001"], Ids(business, "Rules"));
        Assert.Empty(Ids(business, "Counters"));
        Assert.Equal("Error", business["EmbeddedRulesConfig"]["Rules"][1]["ErrorLevel"]);

        File.WriteAllText(ConfigFile, """{ "Version": 2, "Rules": [ { "RuleId": "SA-DBP-001", "IsEnabled": false, "ErrorLevel": "Error" } ], "Counters": [] }""");
        var user = Print("-g", "-k", "Business");

        Assert.Equal(["SA-DBP-001"], Ids(user, "Rules"));
        Assert.False(user["EmbeddedRulesConfig"]["Rules"][0].Value<bool>("IsEnabled"));
    }

    [Fact]
    public async Task ServiceAnswersTheHandshakeOnItsPipe()
    {
        var analyzer = Register().ResolveType<IIpcServer>();
        var endpoint = "AnalyzerTests-" + Guid.NewGuid().ToString("N");
        _ = analyzer.RunServer(endpoint);
        using var client = new AnalyzerClient();

        var proxy = await client.CreateProxy(endpoint, exeLocation: null, ownsServerInstance: false);

        Assert.True(await proxy.Handshake(new UiPath.Ipc.Message<HandshakeArgs>(new HandshakeArgs { ParentProcessId = Environment.ProcessId })));
    }

    [Fact]
    public async Task LoadsTheRulesAndCountersOfTheRulesFolder()
    {
        var analyzer = Register().ResolveType<IWorkflowAnalyzer>();

        await analyzer.LoadAssembliesAndConfiguration([], "Development", false);
        var entries = await analyzer.GetRules();

        Assert.Equal(["SA-DBP-001:Activity:True", "SA-DBP-002:Workflow:True", "SA-ANA-001:Activity:False"], entries.Select(e => $"{e.Id}:{e.Scope}:{e.IsRule}"));
        var parameter = Assert.Single(entries.Single(e => e.Id == "SA-DBP-002").Parameters);
        Assert.Equal(("MaxArguments", "10"), (parameter.Key, parameter.DefaultValue));
    }

    [Fact]
    public async Task SavedRuleChangeIsReadBackByANewRegistry()
    {
        var analyzer = Register().ResolveType<IWorkflowAnalyzer>();
        await analyzer.LoadAssembliesAndConfiguration([], "Development", false);
        var entry = (await analyzer.GetRules()).Single(e => e.Id == "SA-DBP-001");
        entry.ErrorLevel = TraceLevel.Error;

        await analyzer.UpdateRules([entry]);
        await analyzer.SaveRules();

        Assert.Contains("\"ErrorLevel\": \"Error\"", File.ReadAllText(ConfigFile));
        var again = Register().ResolveType<IWorkflowAnalyzer>();
        await again.LoadAssembliesAndConfiguration([], "Development", false);
        Assert.Equal(TraceLevel.Error, (await again.GetRules()).Single(e => e.Id == "SA-DBP-001").ResolvedErrorLevel);
    }

    [Fact]
    public async Task RuleDisabledInTheUsersFileIsNotRunWhateverTheCaseOfItsId()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
        File.WriteAllText(ConfigFile, """{ "Version": 2, "Rules": [ { "RuleId": "sa-dbp-001", "IsEnabled": false } ], "Counters": [] }""");
        var rules = Register().ResolveType<IRuleConfigurationService>();

        await rules.LoadConfiguration("Development");

        Assert.Empty(rules.GetActiveRules<IActivityModel>(null));
        Assert.Single(rules.GetActiveRules<IWorkflowModel>(null));
    }

    private IServiceLocator Register()
    {
        var locator = ServiceLocator.New();
        _locators.Add(locator);
        ServicesConfiguration.Register(locator);
        return locator;
    }

    private JObject Print(params string[] arguments)
    {
        var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "UiPath.Studio.Analyzer.dll"));
        arguments.ToList().ForEach(startInfo.ArgumentList.Add);
        startInfo.Environment["XDG_DATA_HOME"] = _appData;
        using var process = Process.Start(startInfo)!;
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return JObject.Parse(output);
    }

    private static string[] Ids(JObject config, string list)
        => config["EmbeddedRulesConfig"][list].Select(e => e.Value<string>("Id")).ToArray();

    private sealed class AnalyzerClient() : IpcFactoryBase<IWorkflowAnalyzer, IWorkflowAnalyzerCallback>("Tests", new Callback(), null, null)
    {
        protected override string AppName => "UiPath.Studio.Analyzer";

        protected override string FormatArguments(string endpoint) => $"--endpoint {endpoint}";
    }

    private sealed class Callback : IWorkflowAnalyzerCallback
    {
        public Task<bool> SendMessage(AnalyzerMessage message) => Task.FromResult(true);
        public Task<bool> SendMessages(AnalyzerMessage[] messages) => Task.FromResult(true);
        public Task<bool> SendMetadataMessage(AnalyzerMetadataMessage message) => Task.FromResult(true);
        public Task<bool> SendMetadataMessages(AnalyzerMetadataMessage[] messages) => Task.FromResult(true);
        public Task JobCompleted(WorkItem item) => Task.CompletedTask;
        public Task WorkCompleted(bool isValid) => Task.CompletedTask;
    }
}

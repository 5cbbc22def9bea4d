/*
 * Exercises the workflow analyzer three ways. It runs the analyzer dll as a child process that
 * prints its embedded rule configuration as JSON. It resolves the analyzer's services from a
 * service locator inside the test process. It serves the analyzer on a named pipe and reaches it
 * through a client proxy whose callback records messages, completed items and the final validity.
 * Every test points XDG_DATA_HOME at a fresh temporary folder, so the user rule file is private to
 * that test. That variable is process-wide, so the assembly attribute runs the tests one at a
 * time. The shared _callback field receives the results of every client a test creates.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Configuration;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.Ipc.Shared;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UiPath.Studio.Analyzer.Tests;

// The analyzer's rule jobs on the stand-in rules package its build copies into its Rules folder, through its
// registry, its service on a pipe of the test's own, and its executable. The user's rule configuration lives
// under the local application data folder, pointed at a temporary folder for each test.
public sealed class AnalyzerTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder for the user
    /// rule file and the workflow files.
    /// </summary>
    private readonly string _appData = Directory.CreateTempSubdirectory("analyzer").FullName;
    /// <summary>
    /// Kept so Dispose can put the variable back. If it was unset, this is null, and setting null
    /// removes the variable again.
    /// </summary>
    private readonly string _previousAppData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    /// <summary>
    /// Every locator and client a test creates is added to these lists so that Dispose can release
    /// them.
    /// </summary>
    private readonly List<IServiceLocator> _locators = [];
    private readonly List<AnalyzerClient> _clients = [];

    /// <summary>
    /// Set in the constructor, before any locator or child process is created, so every service in
    /// the test resolves the local application data folder to this test's folder.
    /// </summary>
    public AnalyzerTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", _appData);

    /// <summary>
    /// The user rule file the tests write, and read back after a save. It must be where the
    /// analyzer looks; otherwise the user-file tests would only ever see the profile defaults.
    /// </summary>
    private string ConfigFile => Path.Combine(_appData, @"UiPath\Rules", "RuleConfig.json");

    public void Dispose()
    {
        // Clients are disposed before locators, so the client ends of the pipes close while the
        // servers hosted by those locators are still running.
        _clients.ForEach(c => c.Dispose());
        _locators.ForEach(l => l.Dispose());
        // The variable is restored before the folder is deleted, so no later test inherits a path
        // to a folder that is gone.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousAppData);
        Directory.Delete(_appData, true);
    }

    [Fact]
    public void PrintsTheRulesOfEachProfileAndThenTheUsersFile()
    {
        // Without -k the Development profile is printed; "-k Business" selects the other profile.
        var development = Print("-g");
        var business = Print("-g", "-k", "Business");

        Assert.Equal(["SA-DBP-001", "SA-DBP-002", "SA-PRJ-002"], Ids(development, "Rules"));
        Assert.Equal(["SA-ANA-001"], Ids(development, "Counters"));
        Assert.Equal(["SA-DBP-002", "SA-PRJ-001"], Ids(business, "Rules"));
        Assert.Empty(Ids(business, "Counters"));
        // The Business profile's second rule, SA-PRJ-001, comes with the Error level.
        Assert.Equal("Error", business["EmbeddedRulesConfig"]["Rules"][1]["ErrorLevel"]);

        File.WriteAllText(ConfigFile, """{ "Version": 2, "Rules": [ { "RuleId": "SA-DBP-001", "IsEnabled": false, "ErrorLevel": "Error" } ], "Counters": [] }""");
        // The user file is read on top of the Business profile.
        var user = Print("-g", "-k", "Business");

        // The user file's list replaces the profile's list rather than merging with it. Business
        // had SA-DBP-002 and SA-PRJ-001, but only the file's SA-DBP-001 remains.
        Assert.Equal(["SA-DBP-001"], Ids(user, "Rules"));
        Assert.False(user["EmbeddedRulesConfig"]["Rules"][0].Value<bool>("IsEnabled"));
    }

    [Fact]
    public async Task ServiceAnswersTheHandshakeOnItsPipe()
    {
        var proxy = await Connect();

        // The handshake carries the test's own process id as the parent process.
        Assert.True(await proxy.Handshake(new UiPath.Ipc.Message<HandshakeArgs>(new HandshakeArgs { ParentProcessId = Environment.ProcessId })));
    }

    [Fact]
    public async Task ValidationReportsTheExpressionThatDoesNotParseWithItsActivity()
    {
        var proxy = await Connect();
        // The second expression ends in "+ ]", so it does not parse. The first expression is a
        // plain string literal.
        var project = Project(("Main.xaml", "[\"Hello\"]"), ("Broken.xaml", "[\"Total: \" + (1 + ]"));

        // True only means the job was accepted. The outcome arrives later through WorkCompleted.
        Assert.True(await proxy.ValidateProject(project));

        // WaitAsync throws after 30 seconds if WorkCompleted never comes. The awaited value is
        // isValid, which is false because of Broken.xaml.
        Assert.False(await _callback.Completed.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        var message = Assert.Single(_callback.Messages);
        Assert.Equal((project.Files[1].Path, "1.1.1", TraceLevel.Error), (message.FilePath, message.ActivityId.PlatformId, message.ErrorSeverity));
        // The description names the WriteLine's DisplayName, "Log", which Project gives every
        // workflow.
        Assert.Contains("Log", message.Description);
        // Both files are reported as completed, the valid one included.
        Assert.Equal(project.Files.Select(f => f.Path).Order(), _callback.CompletedItems.Select(i => i.Path).Order());
    }

    [Fact]
    public async Task ProjectDefinitionGetsTheProjectSummaryRulesAfterACancelledRun()
    {
        var proxy = await Connect();
        var project = Project(("Main.xaml", "[\"Hello\"]"));
        // CancelAll runs after the configuration has loaded. The assertions then check that a
        // later job still runs to completion.
        await proxy.LoadAssembliesAndConfiguration([], "Development", false);
        await proxy.CancelAll();

        Assert.True(await proxy.AnalyzeProjectDefinition(project));

        Assert.True(await _callback.Completed.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        var message = Assert.Single(_callback.Messages);
        // SA-PRJ-002 is the only project-scope rule in Development. Its message is about the
        // project, not a file, so FilePath is null.
        Assert.Equal(("SA-PRJ-002", TraceLevel.Info, null), (message.ErrorCode, message.ErrorSeverity, message.FilePath));
        // For a project-definition job, the one completed item is the project path, project.json,
        // not any workflow.
        Assert.Equal(project.Path, Assert.Single(_callback.CompletedItems).Path);
    }

    [Fact]
    public async Task LoadsTheRulesAndCountersOfTheRulesFolder()
    {
        // A plain registry in the test process, with no pipe.
        var analyzer = Register().ResolveType<IWorkflowAnalyzer>();

        await analyzer.LoadAssembliesAndConfiguration([], "Development", false);
        var entries = await analyzer.GetRules();

        // Rules come before counters. IsRule is false for the counter SA-ANA-001. Each scope comes
        // from the rule's model type.
        Assert.Equal(["SA-DBP-001:Activity:True", "SA-DBP-002:Workflow:True", "SA-PRJ-002:Project:True", "SA-ANA-001:Activity:False"], entries.Select(e => $"{e.Id}:{e.Scope}:{e.IsRule}"));
        var parameter = Assert.Single(entries.Single(e => e.Id == "SA-DBP-002").Parameters);
        // DefaultValue is a string, so the number arrives as "10".
        Assert.Equal(("MaxArguments", "10"), (parameter.Key, parameter.DefaultValue));
    }

    [Fact]
    public async Task SavedRuleChangeIsReadBackByANewRegistry()
    {
        var analyzer = Register().ResolveType<IWorkflowAnalyzer>();
        await analyzer.LoadAssembliesAndConfiguration([], "Development", false);
        var entry = (await analyzer.GetRules()).Single(e => e.Id == "SA-DBP-001");
        entry.ErrorLevel = TraceLevel.Error;

        // UpdateRules changes the in-memory entries, and SaveRules writes them to ConfigFile.
        await analyzer.UpdateRules([entry]);
        await analyzer.SaveRules();

        Assert.Contains("\"ErrorLevel\": \"Error\"", File.ReadAllText(ConfigFile));
        // A second, separate registry shares no memory with the first, so the Error level it sees
        // can only come from the saved file.
        var again = Register().ResolveType<IWorkflowAnalyzer>();
        await again.LoadAssembliesAndConfiguration([], "Development", false);
        Assert.Equal(TraceLevel.Error, (await again.GetRules()).Single(e => e.Id == "SA-DBP-001").ResolvedErrorLevel);
    }

    [Fact]
    public async Task RuleDisabledInTheUsersFileIsNotRunWhateverTheCaseOfItsId()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
        // The id is written in lower case but still matches SA-DBP-001.
        File.WriteAllText(ConfigFile, """{ "Version": 2, "Rules": [ { "RuleId": "sa-dbp-001", "IsEnabled": false } ], "Counters": [] }""");
        var rules = Register().ResolveType<IRuleConfigurationService>();

        await rules.LoadConfiguration("Development");

        // SA-DBP-001 is the only Activity rule in Development, so disabling it leaves no activity
        // rules. SA-DBP-002 remains as the one workflow rule.
        Assert.Empty(rules.GetActiveRules<IActivityModel>(null));
        Assert.Single(rules.GetActiveRules<IWorkflowModel>(null));
    }

    [Fact]
    public async Task RuleAndCounterWithoutParametersLoadOverTheirEntriesInTheUsersFile()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(ConfigFile));
        // These entries carry no parameters, and neither does the registration in
        // RulesWithoutParameters.
        File.WriteAllText(ConfigFile, """{ "Version": 2, "Rules": [ { "RuleId": "T-NOP-001" } ], "Counters": [ { "CounterId": "T-NOP-002" } ] }""");
        var analyzer = Register().ResolveType<IWorkflowAnalyzer>();

        // Passing the test assembly's own location makes the analyzer load RulesWithoutParameters
        // along with the built-in rules.
        await analyzer.LoadAssembliesAndConfiguration([typeof(AnalyzerTests).Assembly.Location], "Development", false);

        // Only the T- entries are kept. The rule comes before the counter, as in GetRules
        // generally.
        Assert.Equal(["T-NOP-001", "T-NOP-002"], (await analyzer.GetRules()).Select(e => e.Id).Where(id => id.StartsWith("T-")));
    }

    [Fact]
    public async Task ClientThatConnectsWhileMessagesAreSentLeavesTheOtherClientsTheirMessages()
    {
        var analyzer = Register().ResolveType<IWorkflowAnalyzer>();
        // Each batch sent to this first client performs another client handshake while the service
        // is still sending. The test thereby connects new clients in the middle of delivery.
        var first = new Callback { Sending = () => Handshake(analyzer, new Callback()) };
        // Handshake order matters: the client whose sends trigger new handshakes connects first,
        // and _callback connects after it.
        Handshake(analyzer, first);
        Handshake(analyzer, _callback);
        await analyzer.LoadAssembliesAndConfiguration([], "Development", false);

        Assert.True(await analyzer.AnalyzeProjectDefinition(Project(("Main.xaml", "[\"Hello\"]"))));

        Assert.True(await _callback.Completed.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        // _callback still gets exactly the one project message, even though clients joined during
        // the send to the first client.
        Assert.Equal("SA-PRJ-002", Assert.Single(_callback.Messages).ErrorCode);
    }

    [Fact]
    public async Task AnalyzesTheDatabaseServersModelsAndReplaysUnchangedFilesFromTheCache()
    {
        // The database server runs in its own locator. Its endpoint is handed to the analyzer
        // below.
        var database = await StartDataBaseServer();
        var endpoint = "AnalyzerTests-" + Guid.NewGuid().ToString("N");
        // The analyzer program runs in the test process on its own endpoint. It is not awaited,
        // and it uses the database server through --database.
        _ = Task.Run(() => Program.MainAsync(["--endpoint", endpoint, "--database", database]));
        var client = new AnalyzerClient(_callback);
        _clients.Add(client);
        var proxy = await client.CreateProxy(endpoint, exeLocation: null, ownsServerInstance: false);
        var project = Project(("Main.xaml", "[\"Hello\"]"), ("Broken.xaml", "[\"Hello\"]"));
        // Inserting an unknown activity makes Broken.xaml fail to load, while its expression stays
        // the same valid one as Main.xaml's.
        File.WriteAllText(project.Files[1].Path, File.ReadAllText(project.Files[1].Path).Replace("<Sequence>", "<Sequence><NoSuchActivity />"));
        await proxy.LoadAssembliesAndConfiguration([], "Development", false);

        // The first run fills the cache. The second run, after CancelAll and with both files
        // unchanged, must return the same set of messages.
        var first = await Analyze(proxy, project);
        await proxy.CancelAll();
        var second = await Analyze(proxy, project);

        Assert.Contains((project.Files[0].Path, "SA-DBP-001", TraceLevel.Warning), first);
        // The load failure is reported with no rule code at Error level.
        Assert.Contains((project.Files[1].Path, null, TraceLevel.Error), first);
        // Order() sorts both lists, so the messages are compared as sets regardless of arrival
        // order.
        Assert.Equal(first.Order(), second.Order());
    }

    [Fact]
    public async Task ProjectAnalysisAddsTheProjectRulesToTheFilesMessages()
    {
        var database = await StartDataBaseServer();
        var locator = Register();
        // The adapter in this locator connects to the database server before Connect starts the
        // analyzer service from the same locator, so the service uses that connection.
        await locator.ResolveType<IDataBaseAdapter>().ConnectToServer(database, "Tests");
        var proxy = await Connect(locator);
        var project = Project(("Main.xaml", "[\"Hello\"]"));
        await proxy.LoadAssembliesAndConfiguration([], "Development", false);

        Assert.True(await proxy.AnalyzeProject(project));

        Assert.True(await _callback.Completed.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        Assert.Contains(("SA-PRJ-002", null), _callback.Messages.Select(m => (m.ErrorCode, m.FilePath)));
        Assert.Contains(("SA-DBP-001", project.Files[0].Path), _callback.Messages.Select(m => (m.ErrorCode, m.FilePath)));
        // There is one completed item per file plus one for the project path. Both lists are
        // sorted before comparing.
        Assert.Equal([project.Files[0].Path, project.Path], _callback.CompletedItems.Select(i => i.Path).Order());
    }

    private async Task<List<(string, string, TraceLevel)>> Analyze(IWorkflowAnalyzer proxy, ProjectWorkItem project)
    {
        // Reset must come before the job. Otherwise the Completed task from an earlier run is
        // already set and would return at once, with its old messages still queued.
        _callback.Reset();
        Assert.True(await proxy.AnalyzeFiles(project));
        // False because the project contains Broken.xaml, which does not load.
        Assert.False(await _callback.Completed.Task.WaitAsync(TimeSpan.FromSeconds(30)));
        Assert.Equal(project.Files.Select(f => f.Path).Order(), _callback.CompletedItems.Select(i => i.Path).Order());
        // Returned as (file, code, severity) so two runs can be compared as a whole.
        return _callback.Messages.Select(m => (m.FilePath, m.ErrorCode, m.ErrorSeverity)).ToList();
    }

    /// <summary>The database server on a pipe of the test's own, with the test's folder as its project.</summary>
    private async Task<string> StartDataBaseServer()
    {
        var endpoint = "AnalyzerTests-db-" + Guid.NewGuid().ToString("N");
        // The server gets a locator of its own, tracked so Dispose releases it after the test.
        var locator = ServiceLocator.New();
        _locators.Add(locator);
        DataBaseServer.ServiceRegistry.Register(locator);
        // The server task is not awaited; it keeps serving until its locator is disposed.
        _ = locator.ResolveType<IIpcServer>().RunServer(endpoint);
        var init = new DataBaseInit();
        using var client = new DataBaseClient(init);
        var server = await client.CreateProxy(endpoint, exeLocation: null, ownsServerInstance: false);
        // Init is a job. Its end arrives as a callback to DataBaseInit, not as the return value of
        // this call.
        await server.Init(Guid.NewGuid(), new DataBaseServerInitArgs { ProjectFolder = _appData, UiCultureName = "en-US" });
        // Done fails the wait with the job's exception, or as canceled, so a failed Init stops the
        // test here.
        await init.Done.Task.WaitAsync(TimeSpan.FromSeconds(30));
        // The client is disposed at the end of this method, but the server keeps running for the
        // analyzer to connect to.
        return endpoint;
    }

    /// <summary>
    /// One callback per test. Connect hands it to every client, and Analyze resets it between runs.
    /// </summary>
    private Callback _callback = new();

    private async Task<IWorkflowAnalyzer> Connect(IServiceLocator locator = null)
    {
        // A fresh GUID gives each server its own pipe name.
        var endpoint = "AnalyzerTests-" + Guid.NewGuid().ToString("N");
        // Without a locator argument a new registry is made. Passing one lets a test configure
        // that registry's services before they start serving.
        _ = (locator ?? Register()).ResolveType<IIpcServer>().RunServer(endpoint);
        var client = new AnalyzerClient(_callback);
        _clients.Add(client);
        return await client.CreateProxy(endpoint, exeLocation: null, ownsServerInstance: false);
    }

    /// <summary>A project "Demo Project" with one workflow per (file, expression): a sequence whose WriteLine writes the expression.</summary>
    private ProjectWorkItem Project(params (string File, string Expression)[] workflows)
    {
        // Select is lazy. The files are written only when ToArray runs below, and only once,
        // because Files holds the resulting array.
        var files = workflows.Select(w =>
        {
            var path = Path.Combine(_appData, w.File);
            // SecurityElement.Escape makes the expression fit inside the Text attribute; for
            // example, the quotes in ["Hello"] become &quot;.
            File.WriteAllText(path, $"""
                <Activity x:Class="{Path.GetFileNameWithoutExtension(w.File)}" xmlns="http://schemas.microsoft.com/netfx/2009/xaml/activities" xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
                  <Sequence><WriteLine DisplayName="Log" Text="{System.Security.SecurityElement.Escape(w.Expression)}" /></Sequence>
                </Activity>
                """);
            return new WorkItem { Path = path };
        });
        // Only the workflow files are written. project.json is a path on the work item and never
        // exists on disk.
        return new ProjectWorkItem { Path = Path.Combine(_appData, "project.json"), Directory = _appData, DisplayName = "Demo Project", Files = files.ToArray() };
    }

    private IServiceLocator Register()
    {
        var locator = ServiceLocator.New();
        _locators.Add(locator);
        // The analyzer's full service registration, on a locator tracked for disposal.
        ServicesConfiguration.Register(locator);
        return locator;
    }

    private JObject Print(params string[] arguments)
    {
        // Standard output is redirected so the printed JSON can be parsed.
        var startInfo = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "UiPath.Studio.Analyzer.dll"));
        arguments.ToList().ForEach(startInfo.ArgumentList.Add);
        // The child gets the test's folder, so it reads the same user rule file the test writes.
        startInfo.Environment["XDG_DATA_HOME"] = _appData;
        using var process = Process.Start(startInfo)!;
        // The whole output is read before waiting for exit, so the child cannot block on a full
        // pipe buffer.
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        // The output must be a single JSON object; any other text on standard output makes the
        // parse fail.
        return JObject.Parse(output);
    }

    /// <summary>
    /// Reads the Id of each entry in EmbeddedRulesConfig.Rules or EmbeddedRulesConfig.Counters.
    /// </summary>
    private static string[] Ids(JObject config, string list)
        => config["EmbeddedRulesConfig"][list].Select(e => e.Value<string>("Id")).ToArray();

    /// <summary>A client's handshake with the service, its callback given through the client's connection.</summary>
    private static void Handshake(IWorkflowAnalyzer analyzer, IWorkflowAnalyzerCallback callback)
        => analyzer.Handshake(new UiPath.Ipc.Message<HandshakeArgs>(new HandshakeArgs()) { Client = new Client(callback) });

    /// <summary>
    /// The service takes the callback from the message's client. The cast throws if the callback
    /// does not implement the requested type.
    /// </summary>
    private sealed class Client(object callback) : UiPath.Ipc.IClient
    {
        public T GetCallback<T>() where T : class => (T)callback;
    }

    /// <summary>Rules of a package that gives its rule and counter no parameters.</summary>
    public sealed class RulesWithoutParameters : IRegisterAnalyzerConfiguration
    {
        /// <summary>
        /// The class is public, so the analyzer can find it when it is handed the test assembly.
        /// Parameters is set to null explicitly for both the rule and the counter.
        /// </summary>
        public void Initialize(IAnalyzerConfigurationService service)
        {
            service.AddRule(new Rule<IWorkflowModel>("No parameters", "T-NOP-001", (_, _) => new InspectionResult()) { Parameters = null });
            service.AddCounter(new Counter<IWorkflowModel>("No parameters", "T-NOP-002", (_, _) => new InspectionResult()) { Parameters = null });
        }
    }

    /// <summary>
    /// Same shape as DataBaseClient: the name "Tests", the recording callback, and the two
    /// remaining arguments null.
    /// </summary>
    private sealed class AnalyzerClient(Callback callback) : IpcFactoryBase<IWorkflowAnalyzer, IWorkflowAnalyzerCallback>("Tests", callback, null, null)
    {
        protected override string AppName => "UiPath.Studio.Analyzer";

        /// <summary>
        /// For endpoint E the command line is "--endpoint E", the same option given to
        /// Program.MainAsync in the cache test.
        /// </summary>
        protected override string FormatArguments(string endpoint) => $"--endpoint {endpoint}";
    }

    /// <summary>The client's side: keeps the messages and completed items, and the end of the work.</summary>
    private sealed class Callback : IWorkflowAnalyzerCallback
    {
        /// <summary>
        /// The queues are concurrent because callbacks can arrive on other threads while the test
        /// reads them. The private setters let Reset swap in new queues.
        /// </summary>
        public ConcurrentQueue<AnalyzerMessage> Messages { get; private set; } = new();
        public ConcurrentQueue<WorkItem> CompletedItems { get; private set; } = new();
        /// <summary>
        /// The result is the isValid flag from WorkCompleted.
        /// </summary>
        public TaskCompletionSource<bool> Completed { get; private set; } = new();
        /// <summary>
        /// Runs before each batch is recorded; used to connect another client in the middle of a
        /// send.
        /// </summary>
        public Action Sending { get; init; }

        /// <summary>
        /// Replaces all three together, so a new run never sees the previous run's messages or its
        /// completed task.
        /// </summary>
        public void Reset() => (Messages, CompletedItems, Completed) = (new(), new(), new());

        /// <summary>
        /// Single messages go through SendMessages, so Sending runs for them too.
        /// </summary>
        public Task<bool> SendMessage(AnalyzerMessage message) => SendMessages([message]);

        public Task<bool> SendMessages(AnalyzerMessage[] messages)
        {
            Sending?.Invoke();
            messages.ToList().ForEach(Messages.Enqueue);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Metadata messages are accepted and dropped; no test looks at them.
        /// </summary>
        public Task<bool> SendMetadataMessage(AnalyzerMetadataMessage message) => Task.FromResult(true);
        public Task<bool> SendMetadataMessages(AnalyzerMetadataMessage[] messages) => Task.FromResult(true);

        public Task JobCompleted(WorkItem item)
        {
            CompletedItems.Enqueue(item);
            return Task.CompletedTask;
        }

        public Task WorkCompleted(bool isValid)
        {
            // TrySetResult keeps only the first result; a second WorkCompleted is ignored instead
            // of throwing.
            Completed.TrySetResult(isValid);
            return Task.CompletedTask;
        }
    }

    private sealed class DataBaseClient(IDataBaseIpcCallback callback) : IpcFactoryBase<IDataBaseIpcService, IDataBaseIpcCallback>("Tests", callback, null, null)
    {
        protected override string AppName => "UiPath.Studio.DataBaseServer";

        protected override string FormatArguments(string endpoint) => $"--endpoint {endpoint}";
    }

    /// <summary>The designer's side of the database server while it opens the project.</summary>
    private sealed class DataBaseInit : IDataBaseIpcCallback
    {
        /// <summary>
        /// Completed by whichever of the job's three endings arrives first.
        /// </summary>
        public TaskCompletionSource Done { get; } = new();
        public Task OnJobCompleted(Guid jobId) => Task.FromResult(Done.TrySetResult());
        public Task OnJobCanceled(Guid jobId) => Task.FromResult(Done.TrySetCanceled());
        public Task OnJobException(Guid jobId, Exception exception) => Task.FromResult(Done.TrySetException(exception));
        public Task OnJobProgress(Guid jobId, JobProgress progress) => Task.CompletedTask;
        /// <summary>
        /// The server is told to use no serialization mode.
        /// </summary>
        public Task<DataBaseSerializationMode> GetSerializationMode() => Task.FromResult(DataBaseSerializationMode.None);
        public Task OnPartialResultsAvailable(Guid jobId, object[] results) => Task.CompletedTask;
        public Task OnPartialResultsAvailableSerialized(Guid jobId, byte[] results) => Task.CompletedTask;
    }
}

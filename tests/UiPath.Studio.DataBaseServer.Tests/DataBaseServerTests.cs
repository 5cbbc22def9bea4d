/*
 * Tests the database server's jobs: Init, Parse, Query, Cancel, and pausing or resuming database
 * access. The registry on _serviceLocator serves a fresh pipe, and Connect wraps a raw named-pipe
 * client in an IpcConnection that dispatches server callbacks to a recording Callback. Job calls
 * return on acceptance, and each job ends in a callback, so tests wait with WaitFor, which
 * consumes callbacks in arrival order. Query results are gathered per job id from every
 * partial-results callback. Workflows are XAML files written into the temporary project folder
 * through Workflow and Write.
 */
using System.Collections.Concurrent;
using System.IO.Pipes;
using LiteDB;
using UiPath.Ipc;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.DataAccess.Models;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.DataBaseServer.Tests;

// The server's jobs, served by its own registry on a pipe of the test's own, on a project folder made in a
// temporary folder; the client side is the transport's proxy with a recording callback.
public sealed partial class DataBaseServerTests : IDisposable
{
    /// <summary>
    /// One limit shared by the pipe connect loop, WaitFor, and the wait on a held query.
    /// </summary>
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
    private readonly string _project = Directory.CreateTempSubdirectory("database-server").FullName;
    private readonly IServiceLocator _serviceLocator = ServiceLocator.New();
    private readonly Callback _callback = new();
    /// <summary>
    /// Set by Connect, and each test connects once, so Dispose closes that single connection.
    /// </summary>
    private IpcConnection _connection;

    public DataBaseServerTests() => ServiceRegistry.Register(_serviceLocator);

    public void Dispose()
    {
        // The connection closes before the locator, so the client is gone before the server it
        // talks to.
        _connection?.Dispose();
        _serviceLocator.Dispose();
        Directory.Delete(_project, true);
    }

    [Fact]
    public async Task ProgramServesOneEndpointPerIndex()
    {
        var endpoint = "DataBaseServerTests-" + Guid.NewGuid().ToString("N");
        // Not awaited; the program keeps serving for the rest of the test.
        _ = Program.MainAsync(["--endpoint", endpoint, "--endpoint-count", "2", "--culture", "en-US"]);

        // With an endpoint count of 2, the program also serves the endpoint name with the suffix
        // -2. Connect retries until that pipe exists.
        var second = await Connect(endpoint + "-2");

        Assert.True(await second.Handshake(new Message<HandshakeArgs>(new HandshakeArgs { ClientFriendlyName = "Tests" })));
    }

    [Fact]
    public async Task InitCreatesTheProjectDatabase()
    {
        var server = await Start();

        Assert.True(await server.Init(Guid.NewGuid(), InitArgs(_project)));

        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
        // Init creates exactly one .db file under .local/db.
        var database = Assert.Single(Directory.GetFiles(Path.Combine(_project, ".local", "db"), "*.db"));
        Assert.Matches(@"references-[0-9a-f]{8}\.db$", database);
    }

    [Fact]
    public async Task InitOnAMissingProjectFolderEndsInTheJobsException()
    {
        var server = await Start();
        var jobId = Guid.NewGuid();

        await server.Init(jobId, InitArgs(Path.Combine(_project, "missing")));

        // WaitFor returns the arguments as Record stored them, here a (job id, exception) tuple.
        var (id, exception) = ((Guid, Exception))(await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobException)));
        Assert.Equal(jobId, id);
        // The missing folder surfaces as the job's exception, not as a failed Init call.
        Assert.IsType<DirectoryNotFoundException>(exception);
    }

    [Fact]
    public async Task DummyQuerySendsItsResultsAndProgressInBatchesThenCompletes()
    {
        var server = await StartAndInit();
        var jobId = Guid.NewGuid();

        Assert.True(await server.Query(jobId, new DummyQueryArgs { Workflows = ["a.xaml"] }));

        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
        // Results concatenates the partial results of every batch for this job, in arrival order,
        // so [^1] is the last item of the last batch.
        var results = _callback.Results(jobId);
        // One workflow yields 10000 dummy results.
        Assert.Equal(10000, results.Count);
        Assert.Equal("a.xaml. - Tests @ 9999", ((DummyQueryResult)results[^1]).Text);
        Assert.Contains(_callback.Calls, c => c.Name == nameof(IDataBaseIpcCallback.OnJobProgress));
    }

    [Fact]
    public async Task CancelEndsARunningQueryAndTheServerStaysUsable()
    {
        var server = await StartAndInit();
        var jobId = Guid.NewGuid();
        // Four workflows keep the job running long enough to be cancelled after its first progress
        // report.
        await server.Query(jobId, new DummyQueryArgs { Workflows = ["a.xaml", "b.xaml", "c.xaml", "d.xaml"] });
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobProgress));

        Assert.True(await server.Cancel(jobId));

        // WaitFor skips callbacks with other names, such as further progress or partial results.
        Assert.Equal(jobId, await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCanceled)));
        var next = Guid.NewGuid();
        await server.Query(next, new DummyQueryArgs { Workflows = ["e.xaml"] });
        // The next completion must belong to the new job, so no completion for the cancelled job
        // came before it.
        Assert.Equal(next, await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted)));
        // Calls holds every callback ever received, so this checks the cancelled job never
        // completed at any point.
        Assert.DoesNotContain(_callback.Calls, c => c.Name == nameof(IDataBaseIpcCallback.OnJobCompleted) && Equals(c.Args, jobId));
    }

    [Fact]
    public async Task PauseReleasesTheDatabaseFileAndHoldsNewJobsUntilResume()
    {
        var server = await StartAndInit();
        // The lock file sits next to the database file, named as the database path plus ".lock".
        var lockFile = Directory.GetFiles(Path.Combine(_project, ".local", "db"), "*.db").Single() + ".lock";

        Assert.True(await server.PauseDatabaseAccess());
        // The empty block opens the lock file with no sharing and closes it at once. Opening it
        // this way is expected to succeed while access is paused.
        using (new FileStream(lockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
        {
        }

        // Not awaited: the call itself must stay pending while access is paused.
        var query = server.Query(Guid.NewGuid(), new DummyQueryArgs { Workflows = ["a.xaml"] });
        await Task.Delay(1000);
        Assert.False(query.IsCompleted);

        Assert.True(await server.ResumeDatabaseAccess());
        // Once access resumes, the held call returns true.
        Assert.True(await query.WaitAsync(Timeout));
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
    }

    [Fact]
    public async Task ParseStoresEachWorkflowsModelAndTheFilesItInvokes()
    {
        var server = await StartAndInit();
        // Main.xaml, Flow.xaml and Caller.xaml, in that order.
        var files = WriteProject();

        Assert.True(await server.Parse(Guid.NewGuid(), new DataBaseParseArgs { Workflows = files }));
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));

        var models = await Query<QueryWorkflowModelResult>(server, new QueryWorkflowModelArgs { Workflows = files });
        // Unwrap returns the stored model as a WorkflowModel.
        var main = models.Single(m => m.FileName == files[0]).WorkflowModel.Unwrap<WorkflowModel>();
        Assert.Equal(["in_Name"], main.Arguments.Select(a => a.DisplayName));
        Assert.Equal("Main Sequence", main.Root.DisplayName);
        Assert.Equal(["counter"], main.Root.Variables.Select(v => v.DisplayName));
        Assert.Equal(["Set counter", "Greet"], main.Root.Children.Select(c => c.DisplayName));
        var flow = (IFlowchartModel)models.Single(m => m.FileName == files[1]).WorkflowModel.Unwrap<WorkflowModel>().Root;
        // Nodes come in document order: the start step, the decision, then the step on the
        // decision's True branch.
        Assert.Equal(["Start", "Morning?", "Morning"], flow.Nodes.Select(n => n.DisplayName));
        // The path goes from the start step through its single connection to the decision, then
        // through the decision's single connection to the True step's WriteLine.
        Assert.Equal("Morning", flow.StartNode.OutConnections.Single().Node.OutConnections.Single().Node.ChildActivity.DisplayName);
    }

    [Fact]
    public async Task AnArgumentsDefaultIsStoredAsItsExpressionText()
    {
        var server = await StartAndInit();
        // No Parse comes first; the Query alone yields a model for the file. The Replace adds the
        // default value as an attribute on the Activity element, along with the namespace that
        // attribute needs.
        var main = Write("Main.xaml", Workflow("Main", "<Sequence />", """<x:Members><x:Property Name="in_Name" Type="InArgument(x:String)" /></x:Members>""")
            .Replace("<Activity ", """<Activity xmlns:this="clr-namespace:" this:Main.in_Name="[Environment.UserName]" """));

        var result = Assert.Single(await Query<QueryWorkflowModelResult>(server, new QueryWorkflowModelArgs { Workflows = [main] }));

        // The square brackets of the XAML expression are stripped from the stored text.
        Assert.Equal("Environment.UserName", result.WorkflowModel.Unwrap<WorkflowModel>().Arguments.Single().DefaultValue);
    }

    [Fact]
    public async Task InitAgainDropsTheRecordsOfMissingFilesAndOfFilesThatDidNotParse()
    {
        var server = await StartAndInit();
        // The files are Main, Flow, Caller and Broken, and Broken contains an activity that cannot
        // load.
        var files = WriteProject().Append(Write("Broken.xaml", Workflow("Broken", "<NoSuchActivity />"))).ToArray();
        await server.Parse(Guid.NewGuid(), new DataBaseParseArgs { Workflows = files });
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
        // Removes Flow.xaml before the second Init.
        File.Delete(files[1]);

        await server.Init(Guid.NewGuid(), InitArgs(_project));
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));

        // Pausing lets the test open the same file directly, read-only, with LiteDB.
        await server.PauseDatabaseAccess();
        var database = Directory.GetFiles(Path.Combine(_project, ".local", "db"), "*.db").Single();
        using var db = new LiteDatabase(new ConnectionString { Filename = database, ReadOnly = true });
        // The records hold bare file names, not full paths.
        var stored = db.GetCollection<DetectChangesDbRecord>(nameof(DetectChangesDbRecord)).FindAll().Select(r => r.FileName);
        // Flow.xaml is gone because its file was deleted, and Broken.xaml because it never parsed;
        // Caller.xaml and Main.xaml remain.
        Assert.Equal(["Caller.xaml", "Main.xaml"], stored.Order());
    }

    [Fact]
    public async Task AWorkflowThatDoesNotLoadIsStoredWithItsParseError()
    {
        var server = await StartAndInit();
        var broken = Write("Broken.xaml", Workflow("Broken", """<Sequence DisplayName="Broken"><NoSuchActivity /></Sequence>"""));

        await server.Parse(Guid.NewGuid(), new DataBaseParseArgs { Workflows = [broken] });
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));

        var result = Assert.Single(await Query<QueryWorkflowModelResult>(server, new QueryWorkflowModelArgs { Workflows = [broken] }));
        // A workflow that fails to load is stored without a model, but with the parse error text.
        Assert.Null(result.WorkflowModel);
        Assert.Contains("NoSuchActivity", result.Error);
    }

    [Fact]
    public async Task AnUnchangedFileIsNotParsedAgainAndAChangedOneIs()
    {
        var server = await StartAndInit();
        var main = WriteProject()[0];
        await server.Parse(Guid.NewGuid(), new DataBaseParseArgs { Workflows = [main] });
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
        var written = File.GetLastWriteTimeUtc(main);

        // The content changes, but the write time is set back to its old value.
        File.WriteAllText(main, Workflow("Main", """<Sequence DisplayName="Changed" />"""));
        File.SetLastWriteTimeUtc(main, written);
        // With the old write time, the stored model comes back even though the text changed, so
        // the check for changes goes by write time rather than content.
        var unchanged = Assert.Single(await Query<QueryWorkflowModelResult>(server, new QueryWorkflowModelArgs { Workflows = [main] }));
        // Moving the write time forward by one minute makes the next query parse the file again.
        File.SetLastWriteTimeUtc(main, written.AddMinutes(1));
        var changed = Assert.Single(await Query<QueryWorkflowModelResult>(server, new QueryWorkflowModelArgs { Workflows = [main] }));

        Assert.Equal(["Main Sequence", "Changed"], new[] { unchanged, changed }.Select(r => r.WorkflowModel.Unwrap<WorkflowModel>().Root.DisplayName));
    }

    [Fact]
    public async Task SearchFindsVariablesAndArgumentsOfTheStoredModels()
    {
        var server = await StartAndInit();
        var files = WriteProject();
        // The search covers only variables and in-arguments.
        var tags = new HashSet<string> { "Variable", "InArgument" };

        // No Parse comes first; the query works on files that have not been parsed yet.
        var variable = await Query<SearchWorkflowContentResult>(server, new SearchWorflowContentArgs { Workflows = files, SearchString = "counter", SearchTags = tags });
        var argument = await Query<SearchWorkflowContentResult>(server, new SearchWorflowContentArgs { Workflows = files, SearchString = "in_Name", SearchTags = tags });
        var none = await Query<SearchWorkflowContentResult>(server, new SearchWorflowContentArgs { Workflows = files, SearchString = "zebra", SearchTags = tags });

        // "counter" also appears in the Assign expressions, but with these tags only the variable
        // declaration matches.
        var match = Assert.IsType<ActivityVariableMatch>(Assert.Single(variable.SelectMany(r => r.References)));
        Assert.Equal(("counter", "Main Sequence"), (match.Name, match.Activity.DisplayName));
        // "in_Name" also appears in the WriteLine's Text expression, but only the argument itself
        // is reported.
        Assert.Equal("in_Name", Assert.IsType<WorkflowArgumentMatch>(Assert.Single(argument.SelectMany(r => r.References))).Name);
        Assert.Empty(none.SelectMany(r => r.References));
    }

    /// <summary>
    /// Query arguments are passed as the DataBaseParseArgs they derive from, as with
    /// QueryWorkflowModelArgs.
    /// </summary>
    private async Task<List<T>> Query<T>(IDataBaseIpcService server, DataBaseParseArgs args)
    {
        var jobId = Guid.NewGuid();
        Assert.True(await server.Query(jobId, args));
        // The next completion must be this job's; a different id fails the test.
        Assert.Equal(jobId, await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted)));
        // Cast throws if the job produced results of any other type.
        return _callback.Results(jobId).Cast<T>().ToList();
    }

    // Main: a sequence with a variable, an assign and an argument; Flow: a flowchart; Caller: invokes Main.
    private string[] WriteProject() =>
    [
        Write("Main.xaml", Workflow("Main", """
            <Sequence DisplayName="Main Sequence" sap2010:WorkflowViewState.IdRef="Sequence_1">
              <Sequence.Variables><Variable x:TypeArguments="x:Int32" Name="counter" /></Sequence.Variables>
              <Assign DisplayName="Set counter" sap2010:WorkflowViewState.IdRef="Assign_1">
                <Assign.To><OutArgument x:TypeArguments="x:Int32">[counter]</OutArgument></Assign.To>
                <Assign.Value><InArgument x:TypeArguments="x:Int32">[counter + 1]</InArgument></Assign.Value>
              </Assign>
              <WriteLine DisplayName="Greet" Text="[in_Name]" sap2010:WorkflowViewState.IdRef="WriteLine_1" />
            </Sequence>
            """, """<x:Members><x:Property Name="in_Name" Type="InArgument(x:String)" /></x:Members>""")),
        Write("Flow.xaml", Workflow("Flow", """
            <Flowchart DisplayName="Decide" sap2010:WorkflowViewState.IdRef="Flowchart_1">
              <Flowchart.StartNode><x:Reference>__ReferenceID0</x:Reference></Flowchart.StartNode>
              <FlowStep x:Name="__ReferenceID0">
                <WriteLine DisplayName="Start" Text="starting" />
                <FlowStep.Next>
                  <FlowDecision x:Name="__ReferenceID1" Condition="[DateTime.Now.Hour &lt; 12]" DisplayName="Morning?">
                    <FlowDecision.True><FlowStep x:Name="__ReferenceID2"><WriteLine DisplayName="Morning" Text="good morning" /></FlowStep></FlowDecision.True>
                  </FlowDecision>
                </FlowStep.Next>
              </FlowStep>
              <x:Reference>__ReferenceID1</x:Reference>
              <x:Reference>__ReferenceID2</x:Reference>
            </Flowchart>
            """)),
        Write("Caller.xaml", Workflow("Caller", """
            <Sequence DisplayName="Caller Sequence" sap2010:WorkflowViewState.IdRef="Sequence_2">
              <ui:InvokeWorkflowFile DisplayName="Run Main" WorkflowFileName="Main.xaml" sap2010:WorkflowViewState.IdRef="InvokeWorkflowFile_1" />
            </Sequence>
            """)),
    ];

    /// <summary>
    /// Members are placed before the body, so x:Members comes first inside Activity. The
    /// mc:Ignorable declaration lets the loader skip the sap2010 view-state attributes; the ui
    /// prefix is there for InvokeWorkflowFile.
    /// </summary>
    private static string Workflow(string className, string body, string members = "") => $"""
        <Activity mc:Ignorable="sap2010" x:Class="{className}"
          xmlns="http://schemas.microsoft.com/netfx/2009/xaml/activities"
          xmlns:mc="http://schemas.openxmlformats.org/markup-compatibility/2006"
          xmlns:sap2010="http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation"
          xmlns:ui="clr-namespace:UiPath.Core.Activities;assembly=UiPath.System.Activities"
          xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml">
          {members}
          {body}
        </Activity>
        """;

    private string Write(string name, string text)
    {
        // Files go straight into the project folder, and the full path is returned so it can be
        // passed to jobs.
        var path = Path.Combine(_project, name);
        File.WriteAllText(path, text);
        return path;
    }

    private async Task<IDataBaseIpcService> StartAndInit()
    {
        var server = await Start();
        // Jobs need an initialised database, so Init runs and completes before the server is
        // handed back.
        await server.Init(Guid.NewGuid(), InitArgs(_project));
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
        return server;
    }

    private async Task<IDataBaseIpcService> Start()
    {
        var endpoint = "DataBaseServerTests-" + Guid.NewGuid().ToString("N");
        // The server task is not awaited; RunServer may not have opened the pipe yet, which is why
        // Connect retries.
        _ = _serviceLocator.ResolveType<IIpcServer>().RunServer(endpoint);
        var server = await Connect(endpoint);
        // The handshake is made once per connection, before any job is sent.
        Assert.True(await server.Handshake(new Message<HandshakeArgs>(new HandshakeArgs { ClientFriendlyName = "Tests" })));
        return server;
    }

    private async Task<IDataBaseIpcService> Connect(string endpoint)
    {
        var pipe = new NamedPipeClientStream(".", endpoint, PipeDirection.InOut, PipeOptions.Asynchronous);
        var deadline = DateTime.UtcNow + Timeout;
        // Each attempt waits 500 ms. A timeout is retried until the deadline, after which the when
        // filter lets it propagate.
        while (!pipe.IsConnected)
        {
            try
            {
                await pipe.ConnectAsync(500);
            }
            catch (TimeoutException) when (DateTime.UtcNow < deadline)
            {
            }
        }

        // The dispatcher routes the server's calls on this pipe to _callback's
        // IDataBaseIpcCallback methods.
        _connection = new IpcConnection(pipe, IpcConnection.Dispatcher(_callback, typeof(IDataBaseIpcCallback)));
        return _connection.CreateProxy<IDataBaseIpcService>();
    }

    private static DataBaseServerInitArgs InitArgs(string projectFolder)
        => new() { ProjectFolder = projectFolder, UiCultureName = "en-US", Assemblies = [], RegisterMetadata = false };

    private sealed class Callback : IDataBaseIpcCallback
    {
        /// <summary>
        /// The pending queue is consumed by WaitFor, while Calls keeps the full history for Results
        /// and later checks.
        /// </summary>
        private readonly ConcurrentQueue<(string Name, object Args)> _pending = new();
        /// <summary>
        /// Counts the pending entries. Each Record releases it once, and each wake-up in WaitFor
        /// dequeues one entry.
        /// </summary>
        private readonly SemaphoreSlim _arrived = new(0);

        public ConcurrentQueue<(string Name, object Args)> Calls { get; } = new();

        /// <summary>
        /// Only plain partial results are collected, matched by job id and flattened across
        /// batches.
        /// </summary>
        public List<object> Results(Guid jobId)
            => Calls.Where(c => c.Name == nameof(OnPartialResultsAvailable) && ((ValueTuple<Guid, object[]>)c.Args).Item1 == jobId)
                .SelectMany(c => ((ValueTuple<Guid, object[]>)c.Args).Item2).ToList();

        /// <summary>The arguments of the next callback of that name, skipping the others.</summary>
        public async Task<object> WaitFor(string name)
        {
            var deadline = DateTime.UtcNow + Timeout;
            // Waits only for the time left before the deadline. Each signal stands for one
            // recorded call.
            while (await _arrived.WaitAsync(deadline - DateTime.UtcNow))
            {
                // A call with a different name is dequeued and dropped, so a later WaitFor for
                // that name will not see it; the order of waits in a test matters.
                if (_pending.TryDequeue(out var call) && call.Name == name)
                    return call.Args;
            }

            // Reached when the deadline passes without a matching call.
            throw new TimeoutException($"No {name} callback.");
        }

        public Task OnJobCompleted(Guid jobId) => Record(nameof(OnJobCompleted), jobId);

        public Task OnJobCanceled(Guid jobId) => Record(nameof(OnJobCanceled), jobId);

        public Task OnJobException(Guid jobId, Exception exception) => Record(nameof(OnJobException), (jobId, exception));

        public Task OnJobProgress(Guid jobId, JobProgress progress) => Record(nameof(OnJobProgress), (jobId, progress));

        public Task<DataBaseSerializationMode> GetSerializationMode() => Task.FromResult(DataBaseSerializationMode.None);

        public Task OnPartialResultsAvailable(Guid jobId, object[] results) => Record(nameof(OnPartialResultsAvailable), (jobId, results));

        public Task OnPartialResultsAvailableSerialized(Guid jobId, byte[] results) => Record(nameof(OnPartialResultsAvailableSerialized), (jobId, results));

        private Task Record(string name, object args)
        {
            // Both queues are filled before the semaphore is released, so a WaitFor that wakes
            // always finds an entry to dequeue.
            Calls.Enqueue((name, args));
            _pending.Enqueue((name, args));
            _arrived.Release();
            return Task.CompletedTask;
        }
    }
}

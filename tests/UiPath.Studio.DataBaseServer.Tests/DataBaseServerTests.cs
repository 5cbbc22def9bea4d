using System.Collections.Concurrent;
using System.IO.Pipes;
using UiPath.Ipc;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Base;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.DataBaseServer.Tests;

// The server's jobs, served by its own registry on a pipe of the test's own, on a project folder made in a
// temporary folder; the client side is the transport's proxy with a recording callback.
public sealed class DataBaseServerTests : IDisposable
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
    private readonly string _project = Directory.CreateTempSubdirectory("database-server").FullName;
    private readonly IServiceLocator _serviceLocator = ServiceLocator.New();
    private readonly Callback _callback = new();
    private IpcConnection _connection;

    public DataBaseServerTests() => ServiceRegistry.Register(_serviceLocator);

    public void Dispose()
    {
        _connection?.Dispose();
        _serviceLocator.Dispose();
        Directory.Delete(_project, true);
    }

    [Fact]
    public async Task ProgramServesOneEndpointPerIndex()
    {
        var endpoint = "DataBaseServerTests-" + Guid.NewGuid().ToString("N");
        _ = Program.MainAsync(["--endpoint", endpoint, "--endpoint-count", "2", "--culture", "en-US"]);

        var second = await Connect(endpoint + "-2");

        Assert.True(await second.Handshake(new Message<HandshakeArgs>(new HandshakeArgs { ClientFriendlyName = "Tests" })));
    }

    [Fact]
    public async Task InitCreatesTheProjectDatabase()
    {
        var server = await Start();

        Assert.True(await server.Init(Guid.NewGuid(), InitArgs(_project)));

        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
        var database = Assert.Single(Directory.GetFiles(Path.Combine(_project, ".local", "db"), "*.db"));
        Assert.Matches(@"references-[0-9a-f]{8}\.db$", database);
    }

    [Fact]
    public async Task InitOnAMissingProjectFolderEndsInTheJobsException()
    {
        var server = await Start();
        var jobId = Guid.NewGuid();

        await server.Init(jobId, InitArgs(Path.Combine(_project, "missing")));

        var (id, exception) = ((Guid, Exception))(await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobException)));
        Assert.Equal(jobId, id);
        Assert.IsType<DirectoryNotFoundException>(exception);
    }

    [Fact]
    public async Task DummyQuerySendsItsResultsAndProgressInBatchesThenCompletes()
    {
        var server = await StartAndInit();
        var jobId = Guid.NewGuid();

        Assert.True(await server.Query(jobId, new DummyQueryArgs { Workflows = ["a.xaml"] }));

        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
        var results = _callback.Results(jobId);
        Assert.Equal(10000, results.Count);
        Assert.Equal("a.xaml. - Tests @ 9999", ((DummyQueryResult)results[^1]).Text);
        Assert.Contains(_callback.Calls, c => c.Name == nameof(IDataBaseIpcCallback.OnJobProgress));
    }

    [Fact]
    public async Task CancelEndsARunningQueryAndTheServerStaysUsable()
    {
        var server = await StartAndInit();
        var jobId = Guid.NewGuid();
        await server.Query(jobId, new DummyQueryArgs { Workflows = ["a.xaml", "b.xaml", "c.xaml", "d.xaml"] });
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobProgress));

        Assert.True(await server.Cancel(jobId));

        Assert.Equal(jobId, await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCanceled)));
        var next = Guid.NewGuid();
        await server.Query(next, new DummyQueryArgs { Workflows = ["e.xaml"] });
        Assert.Equal(next, await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted)));
        Assert.DoesNotContain(_callback.Calls, c => c.Name == nameof(IDataBaseIpcCallback.OnJobCompleted) && Equals(c.Args, jobId));
    }

    [Fact]
    public async Task PauseReleasesTheDatabaseFileAndHoldsNewJobsUntilResume()
    {
        var server = await StartAndInit();
        var lockFile = Directory.GetFiles(Path.Combine(_project, ".local", "db"), "*.db").Single() + ".lock";

        Assert.True(await server.PauseDatabaseAccess());
        using (new FileStream(lockFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
        {
        }

        var query = server.Query(Guid.NewGuid(), new DummyQueryArgs { Workflows = ["a.xaml"] });
        await Task.Delay(1000);
        Assert.False(query.IsCompleted);

        Assert.True(await server.ResumeDatabaseAccess());
        Assert.True(await query.WaitAsync(Timeout));
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
    }

    private async Task<IDataBaseIpcService> StartAndInit()
    {
        var server = await Start();
        await server.Init(Guid.NewGuid(), InitArgs(_project));
        await _callback.WaitFor(nameof(IDataBaseIpcCallback.OnJobCompleted));
        return server;
    }

    private async Task<IDataBaseIpcService> Start()
    {
        var endpoint = "DataBaseServerTests-" + Guid.NewGuid().ToString("N");
        _ = _serviceLocator.ResolveType<IIpcServer>().RunServer(endpoint);
        var server = await Connect(endpoint);
        Assert.True(await server.Handshake(new Message<HandshakeArgs>(new HandshakeArgs { ClientFriendlyName = "Tests" })));
        return server;
    }

    private async Task<IDataBaseIpcService> Connect(string endpoint)
    {
        var pipe = new NamedPipeClientStream(".", endpoint, PipeDirection.InOut, PipeOptions.Asynchronous);
        var deadline = DateTime.UtcNow + Timeout;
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

        _connection = new IpcConnection(pipe, IpcConnection.Dispatcher(_callback, typeof(IDataBaseIpcCallback)));
        return _connection.CreateProxy<IDataBaseIpcService>();
    }

    private static DataBaseServerInitArgs InitArgs(string projectFolder)
        => new() { ProjectFolder = projectFolder, UiCultureName = "en-US", Assemblies = [], RegisterMetadata = false };

    private sealed class Callback : IDataBaseIpcCallback
    {
        private readonly ConcurrentQueue<(string Name, object Args)> _pending = new();
        private readonly SemaphoreSlim _arrived = new(0);

        public ConcurrentQueue<(string Name, object Args)> Calls { get; } = new();

        public List<object> Results(Guid jobId)
            => Calls.Where(c => c.Name == nameof(OnPartialResultsAvailable) && ((ValueTuple<Guid, object[]>)c.Args).Item1 == jobId)
                .SelectMany(c => ((ValueTuple<Guid, object[]>)c.Args).Item2).ToList();

        /// <summary>The arguments of the next callback of that name, skipping the others.</summary>
        public async Task<object> WaitFor(string name)
        {
            var deadline = DateTime.UtcNow + Timeout;
            while (await _arrived.WaitAsync(deadline - DateTime.UtcNow))
            {
                if (_pending.TryDequeue(out var call) && call.Name == name)
                    return call.Args;
            }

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
            Calls.Enqueue((name, args));
            _pending.Enqueue((name, args));
            _arrived.Release();
            return Task.CompletedTask;
        }
    }
}

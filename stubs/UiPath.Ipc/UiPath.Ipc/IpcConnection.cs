// Stand-in for the named-pipe transport (UiPath.Ipc): one connection carries calls both ways as JSON lines.
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Ipc;

/// <summary>
/// One end of a connection. Each line is a JSON object: a call <c>{"k":"q","id":1,"m":"Method","a":[...]}</c>,
/// its reply <c>{"k":"s","id":1,"r":result}</c> or <c>{"k":"s","id":1,"e":"message","t":"exception type"}</c>,
/// or the cancellation of a call <c>{"k":"c","id":1}</c>. Arguments and results keep their .NET types
/// (Newtonsoft "$type" where the value's type is not the declared one). Calls that arrive start in order, on
/// the reading thread, and are answered by <see cref="CallHandler"/>.
/// </summary>
public sealed class IpcConnection : IClient, IDisposable
{
    public delegate Task<JToken> CallHandler(IpcConnection connection, string method, JArray args, CancellationToken ct);

    public static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
    {
        TypeNameHandling = TypeNameHandling.Auto,
        DateParseHandling = DateParseHandling.None,
        MaxDepth = null,
    });

    private readonly Stream _stream;
    private readonly StreamReader _reader;
    private readonly StreamWriter _writer;
    private readonly SemaphoreSlim _writeLock = new(1, 1);
    private readonly CallHandler _onCall;
    private readonly ConcurrentDictionary<long, TaskCompletionSource<JToken>> _pendingCalls = new();
    private readonly ConcurrentDictionary<long, CancellationTokenSource> _runningCalls = new();
    private long _lastId;
    private volatile bool _closed;

    public IpcConnection(Stream stream, CallHandler onCall)
    {
        _stream = stream;
        _reader = new StreamReader(stream);
        _writer = new StreamWriter(stream);
        _onCall = onCall;
        Completion = Task.Run(ReadAll);
    }

    /// <summary>Ends when the other side closes the connection.</summary>
    public Task Completion { get; }

    /// <summary>Answers calls by calling the method of the same name of <paramref name="contract"/> on <paramref name="target"/>.</summary>
    public static CallHandler Dispatcher(object target, Type contract)
    {
        var methods = contract.GetInterfaces().Append(contract).SelectMany(i => i.GetMethods())
            .GroupBy(m => m.Name).ToDictionary(g => g.Key, g => g.First());
        return async (connection, name, args, ct) =>
        {
            if (!methods.TryGetValue(name, out var method))
                throw new MissingMethodException(contract.FullName, name);
            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            var next = 0;
            for (var i = 0; i < parameters.Length; i++)
            {
                var type = parameters[i].ParameterType;
                var token = type == typeof(CancellationToken) || next >= args.Count ? null : args[next++];
                values[i] = type == typeof(CancellationToken) ? ct
                    : token is null or { Type: JTokenType.Null } ? (parameters[i].HasDefaultValue ? parameters[i].DefaultValue : DefaultOf(type))
                    : token.ToObject(type, Serializer);
                if (values[i] is Message message)
                    message.Client = connection;
            }
            object result;
            try
            {
                result = method.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Throw(e.InnerException!);
                throw;
            }
            if (result is not Task task)
                return ToToken(result, method.ReturnType);
            await task;
            var returnType = method.ReturnType;
            return returnType.IsGenericType
                ? ToToken(returnType.GetProperty(nameof(Task<object>.Result))!.GetValue(task), returnType.GetGenericArguments()[0])
                : null;
        };
    }

    /// <summary>The value as JSON, with its type written where it is not <paramref name="declaredType"/>.</summary>
    public static JToken ToToken(object value, Type declaredType)
    {
        if (value == null || declaredType == typeof(void))
            return JValue.CreateNull();
        if (value is System.Collections.IEnumerable and not string)
            declaredType = value.GetType();
        using var writer = new JTokenWriter();
        Serializer.Serialize(writer, value, declaredType);
        return writer.Token;
    }

    public T CreateProxy<T>() where T : class
    {
        var proxy = DispatchProxy.Create<T, IpcProxy>();
        ((IpcProxy)(object)proxy).Connection = this;
        return proxy;
    }

    TCallback IClient.GetCallback<TCallback>() => CreateProxy<TCallback>();

    /// <summary>Calls <paramref name="method"/> on the other side; a cancelled token cancels it there too.</summary>
    public async Task<JToken> Call(string method, JToken[] args, CancellationToken ct = default)
    {
        ct.ThrowIfCancellationRequested();
        var id = Interlocked.Increment(ref _lastId);
        var reply = new TaskCompletionSource<JToken>(TaskCreationOptions.RunContinuationsAsynchronously);
        _pendingCalls[id] = reply;
        if (_closed)
            FailPendingCalls();
        using var registration = ct.Register(() =>
        {
            if (_pendingCalls.TryRemove(id, out var pending) && pending.TrySetCanceled(ct))
                _ = Send(new JObject { ["k"] = "c", ["id"] = id });
        });
        await Send(new JObject { ["k"] = "q", ["id"] = id, ["m"] = method, ["a"] = new JArray(args) }).ConfigureAwait(false);
        return await reply.Task.ConfigureAwait(false);
    }

    public void Dispose()
    {
        _stream.Dispose();
        FailPendingCalls();
    }

    private async Task ReadAll()
    {
        try
        {
            string line;
            while ((line = await _reader.ReadLineAsync()) != null)
            {
                using var lineReader = new JsonTextReader(new StringReader(line)) { DateParseHandling = DateParseHandling.None, MaxDepth = null };
                var message = JObject.Load(lineReader);
                var id = message.Value<long>("id");
                switch (message.Value<string>("k"))
                {
                    case "q":
                        _ = Answer(id, message.Value<string>("m"), message["a"] as JArray ?? new JArray());
                        break;
                    case "s" when _pendingCalls.TryRemove(id, out var call):
                        if (message["e"] is { } error)
                            call.TrySetException(new RemoteException(message.Value<string>("t"), error.Value<string>()));
                        else
                            call.TrySetResult(message["r"]);
                        break;
                    case "c" when _runningCalls.TryGetValue(id, out var running):
                        running.Cancel();
                        break;
                }
            }
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException)
        {
        }
        finally
        {
            _closed = true;
            FailPendingCalls();
            foreach (var running in _runningCalls.Values)
                running.Cancel();
        }
    }

    private async Task Answer(long id, string method, JArray args)
    {
        using var cts = new CancellationTokenSource();
        _runningCalls[id] = cts;
        JObject reply;
        try
        {
            reply = new JObject { ["k"] = "s", ["id"] = id, ["r"] = await _onCall(this, method, args, cts.Token) ?? JValue.CreateNull() };
        }
        catch (Exception e)
        {
            var error = e is AggregateException { InnerExceptions.Count: 1 } aggregate ? aggregate.InnerException! : e;
            reply = new JObject { ["k"] = "s", ["id"] = id, ["e"] = error.Message, ["t"] = (error as RemoteException)?.Type ?? error.GetType().FullName };
        }
        finally
        {
            _runningCalls.TryRemove(id, out _);
        }
        try
        {
            await Send(reply);
        }
        catch (Exception e) when (e is IOException or ObjectDisposedException)
        {
        }
    }

    private async Task Send(JObject message)
    {
        var line = message.ToString(Formatting.None);
        await _writeLock.WaitAsync().ConfigureAwait(false);
        try
        {
            await _writer.WriteLineAsync(line).ConfigureAwait(false);
            await _writer.FlushAsync().ConfigureAwait(false);
        }
        finally
        {
            _writeLock.Release();
        }
    }

    private void FailPendingCalls()
    {
        foreach (var id in _pendingCalls.Keys)
        {
            if (_pendingCalls.TryRemove(id, out var call))
                call.TrySetException(new IOException("The connection was closed before the call was answered."));
        }
    }

    private static object DefaultOf(Type type) => type.IsValueType ? Activator.CreateInstance(type) : null;
}

/// <summary>A contract interface whose calls go over a connection.</summary>
public class IpcProxy : DispatchProxy
{
    private static readonly MethodInfo ResultOfMethod = typeof(IpcProxy).GetMethod(nameof(ResultOf), BindingFlags.NonPublic | BindingFlags.Static)!;

    internal IpcConnection Connection { get; set; }

    protected override object Invoke(MethodInfo method, object[] args)
    {
        var parameters = method.GetParameters();
        var ct = CancellationToken.None;
        var values = new List<JToken>();
        for (var i = 0; i < parameters.Length; i++)
        {
            if (args[i] is CancellationToken token)
                ct = token;
            else
                values.Add(IpcConnection.ToToken(args[i], parameters[i].ParameterType));
        }
        var call = Connection.Call(method.Name, values.ToArray(), ct);
        var returnType = method.ReturnType;
        if (returnType == typeof(Task) || returnType == typeof(void))
            return returnType == typeof(void) ? null : call;
        if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(Task<>))
            return ResultOfMethod.MakeGenericMethod(returnType.GetGenericArguments()[0]).Invoke(null, [call]);
        var result = call.GetAwaiter().GetResult();
        return result is null or { Type: JTokenType.Null } ? null : result.ToObject(returnType, IpcConnection.Serializer);
    }

    private static async Task<T> ResultOf<T>(Task<JToken> call)
    {
        var result = await call.ConfigureAwait(false);
        return result is null or { Type: JTokenType.Null } ? default : result.ToObject<T>(IpcConnection.Serializer);
    }
}

// Stand-in for the designer as the client of its background services (the database server, the analyzer and
// the assembly compiler host): starts a service on a fresh endpoint, makes the handshake with this process's
// id, makes the calls a JSON file lists, prints each reply and each callback as one JSON line, ends the service.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Pipes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Ipc;

if (args.Length < 2)
{
    Console.Error.WriteLine("usage: IpcClient <calls.json> <service executable, .dll or start command> [its arguments...]");
    return 2;
}

var plan = JObject.Parse(File.ReadAllText(args[0]));
var timeout = TimeSpan.FromSeconds(plan.Value<double?>("timeoutSeconds") ?? 120);
var callbackReplies = plan["callbacks"] as JObject ?? new JObject();
var endpoint = "IpcClient-" + Guid.NewGuid().ToString("N");
var output = new object();
var callbacks = new ConcurrentQueue<string>();
var callbackArrived = new SemaphoreSlim(0);

void Print(JObject line)
{
    lock (output)
        Console.WriteLine(line.ToString(Formatting.None));
}

var portable = args[1].EndsWith(".dll", StringComparison.OrdinalIgnoreCase);
var startInfo = new ProcessStartInfo(portable ? "dotnet" : args[1]) { UseShellExecute = false, RedirectStandardOutput = true };
var serviceArgs = args.Skip(portable ? 1 : 2).Concat(["--endpoint", endpoint]).Concat((plan["arguments"] as JArray ?? []).Values<string>());
foreach (var arg in serviceArgs)
    startInfo.ArgumentList.Add(arg);
using var service = Process.Start(startInfo)!;
service.OutputDataReceived += (s, e) => { if (e.Data != null) Console.Error.WriteLine(e.Data); };
service.BeginOutputReadLine();

var failed = false;
try
{
    var pipe = new NamedPipeClientStream(".", endpoint, PipeDirection.InOut, PipeOptions.Asynchronous);
    var deadline = DateTime.UtcNow + timeout;
    while (!pipe.IsConnected)
    {
        if (service.HasExited)
            throw new InvalidOperationException($"The service ended with code {service.ExitCode} before it served '{endpoint}'.");
        try
        {
            await pipe.ConnectAsync(500);
        }
        catch (TimeoutException) when (DateTime.UtcNow < deadline)
        {
        }
    }

    using var connection = new IpcConnection(pipe, (_, method, callArgs, _) =>
    {
        Print(new JObject { ["callback"] = method, ["args"] = callArgs });
        callbacks.Enqueue(method);
        callbackArrived.Release();
        return Task.FromResult(callbackReplies[method] ?? JValue.CreateNull());
    });

    var handshake = new JObject { ["Payload"] = new JObject { ["ParentProcessId"] = Environment.ProcessId, ["ClientFriendlyName"] = "IpcClient" } };
    var calls = new JArray(new JObject { ["method"] = "Handshake", ["args"] = new JArray(handshake) }, new JObject { ["method"] = "OnConnectionEstablished" });
    foreach (var call in calls.Concat(plan["calls"] as JArray ?? []).Cast<JObject>())
    {
        var method = call.Value<string>("method");
        while (callbacks.TryDequeue(out _))
            callbackArrived.Wait(0);
        using var cts = new CancellationTokenSource(call.Value<double?>("cancelAfterSeconds") is { } seconds ? TimeSpan.FromSeconds(seconds) : timeout);
        try
        {
            var result = await connection.Call(method, (call["args"] as JArray ?? []).ToArray(), cts.Token);
            Print(new JObject { ["call"] = method, ["result"] = result });
        }
        catch (Exception e)
        {
            failed = true;
            Print(new JObject { ["call"] = method, ["error"] = e.Message, ["type"] = (e as RemoteException)?.Type ?? e.GetType().FullName });
        }
        // "waitFor": the callback that tells the call's work is done (the services answer some calls at once
        // and report the work's end through a callback).
        if (call.Value<string>("waitFor") is { } awaited)
        {
            var waitEnd = DateTime.UtcNow + timeout;
            var seen = false;
            while (!seen && await callbackArrived.WaitAsync(waitEnd - DateTime.UtcNow > TimeSpan.Zero ? waitEnd - DateTime.UtcNow : TimeSpan.Zero))
                seen = callbacks.TryDequeue(out var name) && name == awaited;
            if (!seen)
            {
                failed = true;
                Print(new JObject { ["call"] = method, ["error"] = $"No '{awaited}' callback within {timeout.TotalSeconds} s." });
            }
        }
    }
}
catch (Exception e)
{
    failed = true;
    Print(new JObject { ["error"] = e.Message, ["type"] = e.GetType().FullName });
}
finally
{
    if (!service.HasExited)
        service.Kill(entireProcessTree: true);
}
return failed ? 1 : 0;

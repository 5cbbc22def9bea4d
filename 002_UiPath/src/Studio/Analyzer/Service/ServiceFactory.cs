/*
 * Hosts the workflow analyzer as an IPC service on a named pipe until the factory is disposed. The
 * constructor builds a DI container with IPC, logging and the given analyzer registered as a
 * singleton. RunServer builds a host with one endpoint, then waits until the host task ends or
 * Dispose signals. The host is disposed in either case.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Ipc;
using UiPath.Ipc.NamedPipe;

namespace UiPath.Studio.Analyzer.Service
{
    internal sealed class ServiceFactory : IServiceFactory, IDisposable
    {
        private readonly IServiceProvider _provider;
        private readonly Task _disposeTask;
        private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public ServiceFactory(IWorkflowAnalyzer workflowAnalyzer)
        {
            _provider = new ServiceCollection()
                .AddIpc()
                .AddLogging()
                .AddSingleton(workflowAnalyzer)
                .BuildServiceProvider();
            // The task is created but not started, so it stays incomplete until Dispose calls
            // Start. It serves as the stop signal that RunServer waits on.
            _disposeTask = new Task(() => { });
        }

        public void Dispose()
        {
            _cancellationTokenSource.Cancel();
            _cancellationTokenSource.Dispose();
            // Starting the empty task lets it run to completion, which releases the WhenAny in
            // RunServer.
            _disposeTask.Start();
        }

        public async Task RunServer(string endpointName)
        {
            var serviceHostBuilder = new ServiceHostBuilder(_provider);

            // The endpoint listens under the caller's name, and each request times out after 30
            // seconds.
            var namedPipeEndpointSettings = new NamedPipeEndpointSettings<IWorkflowAnalyzer, IWorkflowAnalyzerCallback>(endpointName, null)
            {
                RequestTimeout = TimeSpan.FromSeconds(30)
            };

            var builder = serviceHostBuilder.AddEndpoint(namedPipeEndpointSettings);
            var host = builder.Build();

            var hostTask = host.RunAsync(null);

            // Returns as soon as either the host stops on its own or Dispose is called.
            await Task.WhenAny(hostTask, _disposeTask);

            host.Dispose();
            // This handles the case where the host ended first: the token source is cancelled here
            // as well.
            if (!_cancellationTokenSource.IsCancellationRequested)
            {
                _cancellationTokenSource.Cancel();
            }
        }
    }
}

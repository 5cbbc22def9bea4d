/*
 * Contract for running a server under a given endpoint name, disposable when done.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Studio.Analyzer.Service
{
    public interface IServiceFactory : IDisposable
    {
        Task RunServer(string endpointName);
    }
}

/*
 * Connects the database adapter to the endpoint from the command-line options under the fixed name
 * "Analyzer". The call blocks until the connection attempt ends, and GetResult rethrows any
 * failure to the caller.
 */
using UiPath.Analyzer.Shared.Models;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;

namespace UiPath.Workflow.Analyzer.Service;

internal sealed class EstablishDataBaseConnectionService : IEstablishDataBaseConnectionService
{
    private readonly IDataBaseAdapter _dataBaseAdapter;

    public EstablishDataBaseConnectionService(IDataBaseAdapter dataBaseAdapter) => _dataBaseAdapter = dataBaseAdapter;

    public void Connect(AnalyzerCliOptions options)
    {
        _dataBaseAdapter.ConnectToServer(options.DatabaseEndpoint, "Analyzer").GetAwaiter().GetResult();
    }
}

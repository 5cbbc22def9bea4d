/*
 * Closes the generic IPC server base over the database service and callback contracts, passing the
 * service and host factory straight to the base constructor; it adds no members of its own.
 */
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;
using UiPath.Studio.Platform.Contracts;

namespace UiPath.Studio.DataBaseServer.Services
{
    public sealed class DataBaseIpcServer : IpcServerBase<IDataBaseIpcService, IDataBaseIpcCallback>
    {
        public DataBaseIpcServer(IDataBaseIpcService serverService, ServiceHostBuilderWrapper.Factory hostFactory)
            : base(serverService, hostFactory)
        {
        }
    }
}

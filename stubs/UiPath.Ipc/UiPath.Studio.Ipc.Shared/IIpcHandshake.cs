// Stand-in for the shared IPC helpers (UiPath.Studio.Ipc.Shared): the first calls a client makes.
using UiPath.Ipc;

namespace UiPath.Studio.Ipc.Shared;

public interface IIpcHandshake
{
    /// <summary>The client's first call: the message carries the client's callback and process id.</summary>
    Task<bool> Handshake(Message<HandshakeArgs> m);

    /// <summary>The client's second call, once the handshake is done.</summary>
    Task OnConnectionEstablished();
}

[Serializable]
public sealed class HandshakeArgs
{
    /// <summary>The client's process id: the service ends when that process ends.</summary>
    public int? ParentProcessId { get; set; }
    public string ClientFriendlyName { get; set; }
}

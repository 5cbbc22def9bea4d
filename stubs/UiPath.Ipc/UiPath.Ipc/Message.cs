// Stand-in for the named-pipe transport's message types (UiPath.Ipc).
using Newtonsoft.Json;

namespace UiPath.Ipc;

/// <summary>A call argument that also tells the service which client sent it.</summary>
public class Message
{
    /// <summary>The client connection the message came over; set by the receiving side.</summary>
    [JsonIgnore]
    public IClient Client { get; set; }
}

public class Message<T> : Message
{
    public Message()
    {
    }

    public Message(T payload) => Payload = payload;

    public T Payload { get; set; }
}

public interface IClient
{
    /// <summary>A proxy whose calls go back to the client over the same connection.</summary>
    TCallback GetCallback<TCallback>() where TCallback : class;
}

/// <summary>An exception thrown by the other side of a call, carried back over the connection.</summary>
public sealed class RemoteException : Exception
{
    public RemoteException(string type, string message) : base(message) => Type = type;

    /// <summary>The full name of the exception type thrown on the other side.</summary>
    public string Type { get; }

    public override string ToString() => $"{Type}: {Message}";
}

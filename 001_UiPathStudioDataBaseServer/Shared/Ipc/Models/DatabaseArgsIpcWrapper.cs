/*
 * Sends query arguments over IPC as an assembly-qualified type name plus JSON, which Unwrap turns
 * back into an object.
 */
using Newtonsoft.Json;

namespace UiPath.Studio.DataBaseServer.Ipc.Models;

/// <summary>Carries query arguments of any type as their type name and JSON.</summary>
public sealed class DatabaseArgsIpcWrapper
{
    public DatabaseArgsIpcWrapper()
    {
    }

    public DatabaseArgsIpcWrapper(object args)
    {
        TypeName = args?.GetType().AssemblyQualifiedName;
        Json = JsonConvert.SerializeObject(args);
    }

    public string TypeName { get; set; }

    public string Json { get; set; }

    public object Unwrap()
    {
        // Unwrap gives null when TypeName is null or Type.GetType cannot resolve it, for example
        // when its assembly is not loaded.
        var type = TypeName == null ? null : Type.GetType(TypeName);
        return type == null ? null : JsonConvert.DeserializeObject(Json, type);
    }
}

using Newtonsoft.Json;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Base;

public static class JsonValueFactory
{
    /// <summary>Writes <paramref name="value"/> as JSON; with no settings, type names are kept so the reader gets the same types back.</summary>
    public static JsonValue<T> Create<T>(T value, JsonSerializerSettings settings)
    {
        settings ??= new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };
        return new JsonValue<T> { Value = JsonConvert.SerializeObject(value, typeof(T), settings) };
    }
}

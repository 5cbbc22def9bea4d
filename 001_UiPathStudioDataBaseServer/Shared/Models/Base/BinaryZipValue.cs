using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Base;

/// <summary>
/// A value kept as zipped bytes: JSON that keeps type names and shared references (the workflow model
/// graph has back-links), compressed with GZip.
/// </summary>
public sealed class BinaryZipValue
{
    internal static readonly JsonSerializerSettings Settings = new()
    {
        TypeNameHandling = TypeNameHandling.Auto,
        PreserveReferencesHandling = PreserveReferencesHandling.Objects,
        ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
    };

    public byte[] Value { get; set; }

    public T Unwrap<T>()
    {
        if (Value == null)
            return default;
        using var zip = new GZipStream(new MemoryStream(Value), CompressionMode.Decompress);
        using var reader = new StreamReader(zip, Encoding.UTF8);
        return JsonConvert.DeserializeObject<T>(reader.ReadToEnd(), Settings);
    }
}

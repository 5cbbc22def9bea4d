/*
 * Builds a BinaryZipValue as the reverse of BinaryZipValue.Unwrap: JSON with the shared Settings,
 * gzip-compressed at the fastest level.
 */
using System.IO.Compression;
using System.Text;
using Newtonsoft.Json;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Base;

public static class BinaryZipValueFactory
{
    public static BinaryZipValue Create<T>(T value)
    {
        var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, typeof(T), BinaryZipValue.Settings));
        using var output = new MemoryStream();
        // The GZip stream is disposed before ToArray so that its last compressed block is written
        // to output.
        using (var zip = new GZipStream(output, CompressionLevel.Fastest))
        {
            zip.Write(bytes, 0, bytes.Length);
        }

        return new BinaryZipValue { Value = output.ToArray() };
    }
}

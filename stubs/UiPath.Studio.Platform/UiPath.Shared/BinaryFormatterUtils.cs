// Stand-in for the platform's shared helpers (UiPath.Shared). The binary formatter is gone from the runtime:
// values are written as JSON that keeps type names, as UTF-8 bytes.
using System.Text;
using System.Text.Json;

namespace UiPath.Shared;

public static class BinaryFormatterUtils
{
    public static byte[] Serialize(object value)
        => Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value, value?.GetType() ?? typeof(object)));
}

// Stand-in for the platform's shared helpers (UiPath.Studio.Shared.Utilities).
using System.Security.Cryptography;
using System.Text;

namespace UiPath.Studio.Shared.Utilities;

public static class HashExtensions
{
    /// <summary>The SHA-256 of the text's UTF-8 bytes, as lower-case hex.</summary>
    public static string ComputeSHA256Hash(this string text)
        => Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty)));
}

// Stand-in for the platform's shared helpers (UiPath.Studio.Shared).
namespace UiPath.Studio.Shared;

public static class StringQuoteExtensions
{
    public static string WrapInDoubleQuotes(this string text) => $"\"{text}\"";
}

// Stand-in for the platform's text search (UiPath.Studio.App.Search): approximate matching, on FuzzySharp.
using System.Text.RegularExpressions;
using FuzzySharp;

namespace UiPath.Studio.App.Search;

public static class FuzzySearch
{
    /// <summary>
    /// Whether <paramref name="text"/> is found in <paramref name="content"/>: as written (index 1), or close
    /// enough to the whole content (<paramref name="threshold"/>) or to a part of it (<paramref name="partialThreshold"/>).
    /// </summary>
    public static bool IsFuzzyEqual(string content, string text, out double fuzzyIndex, SearchOptions options, double threshold, double partialThreshold)
    {
        fuzzyIndex = 0;
        if (string.IsNullOrEmpty(content) || string.IsNullOrEmpty(text))
            return false;
        if (TextSearchUtils.FindMatch(text, content, options) >= 0)
        {
            fuzzyIndex = 1;
            return true;
        }

        if (options?.MatchWholeWord == true || options?.MatchCase == true)
            return false;
        var ratio = Fuzz.Ratio(text.ToLowerInvariant(), content.ToLowerInvariant()) / 100.0;
        var partial = text.Length < 4 ? 0 : Fuzz.PartialRatio(text.ToLowerInvariant(), content.ToLowerInvariant()) / 100.0;
        fuzzyIndex = Math.Max(ratio, partial);
        return ratio >= threshold || partial >= Math.Max(partialThreshold, threshold);
    }
}

public static class TextSearchUtils
{
    private const int Context = 20;
    private const string Ellipsis = "...";

    /// <summary>The line of <paramref name="content"/> where <paramref name="text"/> is found, cut around it with ellipses.</summary>
    public static string GetMatchLineWithEllipsis(string text, string content, SearchOptions options)
    {
        if (string.IsNullOrEmpty(content))
            return content;
        var index = Math.Max(0, FindMatch(text, content, options));
        var lineStart = content.LastIndexOf('\n', Math.Max(0, index - 1)) + 1;
        var lineEnd = content.IndexOf('\n', index);
        var line = content.Substring(lineStart, (lineEnd < 0 ? content.Length : lineEnd) - lineStart).TrimEnd('\r');
        var at = index - lineStart;
        var from = Math.Max(0, at - Context);
        var to = Math.Min(line.Length, at + (text?.Length ?? 0) + Context);
        return (from > 0 ? Ellipsis : string.Empty) + line.Substring(from, to - from) + (to < line.Length ? Ellipsis : string.Empty);
    }

    internal static int FindMatch(string text, string content, SearchOptions options)
    {
        if (string.IsNullOrEmpty(text))
            return -1;
        var pattern = Regex.Escape(text);
        if (options?.MatchWholeWord == true)
            pattern = $@"\b{pattern}\b";
        var match = Regex.Match(content, pattern, options?.MatchCase == true ? RegexOptions.None : RegexOptions.IgnoreCase);
        return match.Success ? match.Index : -1;
    }
}

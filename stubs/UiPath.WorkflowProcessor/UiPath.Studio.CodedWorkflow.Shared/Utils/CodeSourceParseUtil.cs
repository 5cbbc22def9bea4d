// Stand-in for the coded-workflow shared library (UiPath.Studio.CodedWorkflow.Shared.Utils).
using System.Text;

namespace UiPath.Studio.CodedWorkflow.Shared.Utils;

public static class CodeSourceParseUtil
{
    /// <summary>Whether the file is a coded (C#) source rather than a XAML workflow.</summary>
    public static bool IsCodeSourceFile(string path)
        => string.Equals(Path.GetExtension(path), ".cs", StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// A C# namespace made from a project name: each dot-separated part keeps its letters, digits and
    /// underscores, other characters become underscores, and a part that would not start with a letter
    /// or underscore gets one in front.
    /// </summary>
    public static string GenerateValidNamespace(string projectName)
    {
        var parts = (projectName ?? string.Empty)
            .Split('.', StringSplitOptions.RemoveEmptyEntries)
            .Select(part =>
            {
                var name = new StringBuilder();
                foreach (var c in part.Trim())
                {
                    name.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
                }

                return name.Length == 0 || char.IsDigit(name[0]) ? "_" + name : name.ToString();
            })
            .ToList();
        return parts.Count == 0 ? "_" : string.Join(".", parts);
    }
}

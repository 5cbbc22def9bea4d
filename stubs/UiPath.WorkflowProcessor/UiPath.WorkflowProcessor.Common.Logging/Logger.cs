// Stand-in for the workflow-processor logging library (UiPath.WorkflowProcessor.Common.Logging).
using Newtonsoft.Json;

namespace UiPath.WorkflowProcessor.Common.Logging;

/// <summary>
/// Writes log lines to standard output: one JSON object per line when <see cref="LogJsonMessages"/> is set
/// (the client reads them), else plain text, errors in red when <see cref="UseColorsForConsoleMessages"/> is set.
/// </summary>
public class Logger
{
    private static readonly object Sync = new();

    private readonly string _scope;

    public Logger(string scope)
    {
        _scope = scope;
    }

    public static bool LogJsonMessages { get; set; }

    public static bool UseColorsForConsoleMessages { get; set; }

    public void WriteLine(string message, Categories category) => Write(LogLevel.Info, message, category, _scope);

    public void WriteError(string message) => WriteError(message, Categories.General);

    public void WriteError(string message, Categories category) => Write(LogLevel.Error, message, category, _scope);

    /// <summary>The header and one indented line per error; empty when there are no errors.</summary>
    public string FormatErrorList(string header, List<string> errors)
    {
        if (errors == null || errors.Count == 0)
        {
            return string.Empty;
        }

        return header + Environment.NewLine + string.Join(Environment.NewLine, errors.Select(e => "  " + e));
    }

    internal static void Write(LogLevel level, string message, Categories category, string scope)
    {
        lock (Sync)
        {
            if (LogJsonMessages)
            {
                Console.Out.WriteLine(JsonConvert.SerializeObject(new
                {
                    Level = level.ToString(),
                    Category = category.ToString(),
                    Scope = scope,
                    Message = message,
                }));
                Console.Out.Flush();
                return;
            }

            var colored = UseColorsForConsoleMessages && level == LogLevel.Error;
            if (colored)
            {
                Console.ForegroundColor = ConsoleColor.Red;
            }

            Console.Out.WriteLine(message);
            if (colored)
            {
                Console.ResetColor();
            }
        }
    }

    internal enum LogLevel
    {
        Info,
        Error,
    }
}

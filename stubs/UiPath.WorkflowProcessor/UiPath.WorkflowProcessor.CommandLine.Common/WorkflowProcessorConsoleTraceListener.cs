// Stand-in for the workflow-processor command-line helpers (UiPath.WorkflowProcessor.CommandLine.Common).
using System.Diagnostics;
using System.Text;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.WorkflowProcessor.CommandLine.Common;

/// <summary>Passes trace output on to the console as log lines (JSON lines when the logger writes JSON).</summary>
public class WorkflowProcessorConsoleTraceListener : TraceListener
{
    private readonly StringBuilder _pending = new();

    public override void Write(string message) => _pending.Append(message);

    public override void WriteLine(string message)
    {
        _pending.Append(message);
        Logger.Write(Logger.LogLevel.Info, _pending.ToString().TrimEnd(), Categories.General, "Trace");
        _pending.Clear();
    }
}

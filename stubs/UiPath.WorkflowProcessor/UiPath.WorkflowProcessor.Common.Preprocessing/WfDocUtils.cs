// Stand-in for the workflow-processor document helpers (UiPath.WorkflowProcessor.Common.Preprocessing).
namespace UiPath.WorkflowProcessor.Common.Preprocessing;

public static class WfDocUtils
{
    // The characters no file name may hold on any system a project may be opened on.
    private static readonly char[] InvalidFileCharacters =
        "<>:\"/\\|?*".Concat(Enumerable.Range(0, 32).Select(c => (char)c)).ToArray();

    /// <summary>The characters of <paramref name="fileName"/> that may not appear in a file name, each once.</summary>
    public static char[] GetInvalidFileCharacters(string fileName)
        => (fileName ?? string.Empty).Where(InvalidFileCharacters.Contains).Distinct().ToArray();
}

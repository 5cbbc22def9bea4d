// Stand-in for the designer's global variables (UiPath.Studio.JitAssemblyCompiler.GlobalVariables): a project's
// global variables and constants, kept in .project/GlobalVariables.json as [{ "Name", "Type", "Constant" }].
using System.Text.Json;

namespace UiPath.Studio.JitAssemblyCompiler.GlobalVariables;

public interface IGlobalVariablesSerializer
{
    IReadOnlyList<GlobalVariable> LoadGlobalVariables(string projectFolder);
}

public sealed class GlobalVariable
{
    public string Name { get; set; }

    public string Type { get; set; }

    public bool Constant { get; set; }
}

public sealed class GlobalVariablesSerializer : IGlobalVariablesSerializer
{
    public IReadOnlyList<GlobalVariable> LoadGlobalVariables(string projectFolder)
    {
        var path = Path.Combine(projectFolder ?? string.Empty, ".project", "GlobalVariables.json");
        if (!File.Exists(path))
            return [];
        return JsonSerializer.Deserialize<List<GlobalVariable>>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? [];
    }
}

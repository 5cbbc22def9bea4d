// Stand-in for the workflow-processor command-line helpers (UiPath.WorkflowProcessor.CommandLine.Common.Utils).
using System.IO.Abstractions;
using Newtonsoft.Json;

namespace UiPath.WorkflowProcessor.CommandLine.Common.Utils;

/// <summary>Reads an options file: a JSON object whose keys are the property names of <typeparamref name="T"/>.</summary>
public static class SettingsFileReader
{
    public static T ReadFile<T>(string path, IFileSystem fileSystem)
        => JsonConvert.DeserializeObject<T>(fileSystem.File.ReadAllText(path));
}

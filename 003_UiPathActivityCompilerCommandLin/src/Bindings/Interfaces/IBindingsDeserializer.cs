/*
 * Contract for reading a JSON file into package binding lists keyed by string, the input that
 * IBindingsConverter.Convert takes.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings.Models;

namespace UiPath.ActivityCompiler.CommandLine.Bindings.Interfaces
{
    internal interface IBindingsDeserializer
    {
        IDictionary<string, List<PackageBindingsJsonModel>> DeserializeFromJsonFile(string jsonFilePath);
    }
}

/*
 * Contract for turning deserialized package bindings, keyed by package path, into workflow binding
 * collections; BindingsConverter implements it.
 */
using System.Collections.Generic;
using UiPath.ActivityCompiler.Bindings.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings.Models;

namespace UiPath.ActivityCompiler.CommandLine.Bindings.Interfaces
{
    internal interface IBindingsConverter
    {
        IReadOnlyCollection<WorkflowBindings> Convert(IDictionary<string, List<PackageBindingsJsonModel>> externalBindings);
    }
}

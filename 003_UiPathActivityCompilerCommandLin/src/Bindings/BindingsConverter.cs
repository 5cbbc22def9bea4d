/*
 * Turns package bindings read from JSON, keyed by package path, into one WorkflowBindings entry
 * per path. Each entry's property map is flattened into individual binding models.
 */
using System.Collections.Generic;
using UiPath.ActivityCompiler.Bindings.Models;
using BindingsModels = UiPath.ActivityCompiler.Bindings.Models;
using UiPath.ActivityCompiler.CommandLine.Bindings.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.PackageBindings.Models;

namespace UiPath.ActivityCompiler.CommandLine.Bindings
{
    internal class BindingsConverter : IBindingsConverter
    {
        public IReadOnlyCollection<WorkflowBindings> Convert(IDictionary<string, List<PackageBindingsJsonModel>> externalBindings)
        {
            var result = new List<WorkflowBindings>();

            // The result follows the dictionary's enumeration order.
            foreach (var bindings in externalBindings)
            {
                var packagePath = bindings.Key;
                var packageBindingsObjects = bindings.Value;
                var convertedBindings = new List<BindingsModels.Binding>();

                foreach (var packageBindingsObject in packageBindingsObjects)
                {
                    foreach (var bindingProperty in packageBindingsObject.Value)
                    {
                        // Only the exact, case-sensitive Resource value "Connection" gives the
                        // Connection type; any other value, null included, gives Resource.
                        // Example: an object with Resource "Connection" and two properties yields
                        // two Connection bindings that share its ActivityId.
                        var newBinding = new BindingsModels.Binding(packageBindingsObject.Resource == "Connection" ? BindingsModels.BindingType.Connection : BindingsModels.BindingType.Resource, packageBindingsObject.ActivityId,
                                                                    bindingProperty.Key, bindingProperty.Value.DefaultValue, bindingProperty.Value.IsExpression, bindingProperty.Value.DisplayName, bindingProperty.Value.Description);
                        convertedBindings.Add(newBinding);
                    }
                    
                }
                // A path whose list is empty still gets an entry, holding no bindings.
                result.Add(new WorkflowBindings(packagePath, convertedBindings));
            }
            return result;
        }

    }
}

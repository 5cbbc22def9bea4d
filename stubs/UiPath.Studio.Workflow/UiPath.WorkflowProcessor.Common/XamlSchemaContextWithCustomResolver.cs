// Stand-in for the workflow processor's XAML loading (UiPath.WorkflowProcessor.Common): loads a workflow with
// the given assembly context as the contextual one.
using System.Activities.XamlIntegration;
using System.IO.Abstractions;
using System.Runtime.Loader;

namespace UiPath.WorkflowProcessor.Common;

public static class XamlSchemaContextWithCustomResolver
{
    public static object TryLoadXaml(string fileName, AssemblyLoadContext context, IFileSystem fileSystem)
    {
        using var scope = context.EnterContextualReflection();
        using var stream = fileSystem.File.OpenRead(fileName);
        return ActivityXamlServices.Load(stream);
    }
}

/*
 * Loads a workflow activity tree from the XAML file at the given path.
 */
using System.Activities.XamlIntegration;

namespace UiPath.Studio.Analyzer.LightValidation;

public sealed class ActivityLoader : IActivityLoader
{
    public System.Activities.Activity Load(string path) => ActivityXamlServices.Load(path);
}

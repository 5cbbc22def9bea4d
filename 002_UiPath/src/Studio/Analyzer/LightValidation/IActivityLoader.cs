/*
 * Declares the loading of a workflow Activity from a file path.
 */
using System.Activities;

namespace UiPath.Studio.Analyzer.LightValidation
{
    public interface IActivityLoader
    {
        Activity Load(string path);
    }
}

/*
 * Holds the data for one catch block: its display name, the exception type as a string, and the
 * handler activity.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl.Activity
{
    internal class CatchBlockModel : ICatchBlockModel
    {
        public string DisplayName { get; set; }
        public string ExceptionType { get; set; }
        public IActivityModel Activity { get; set; }
    }
}

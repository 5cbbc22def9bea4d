/*
 * Plain data for one project file: its relative path and its display name.
 */
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.ModelImpl
{
    internal class FileModel : IFileModel
    {        
        public string RelativePath { get; set; }
        public string DisplayName { get; set; }
    }
}

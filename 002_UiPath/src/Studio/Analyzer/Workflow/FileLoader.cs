/*
 * Opens a workflow file through the injected file-system abstraction and deserializes it as XAML
 * into a DynamicActivity. Parse failures are reported through a LoadFileResult rather than thrown.
 * Cancellation is checked once, before the file is opened. The file is opened outside the try, so
 * an exception from OpenRead leaves LoadFile.
 */
using System;
using System.Activities;
using System.Activities.XamlIntegration;
using System.Threading;
using System.IO.Abstractions;
using UiPath.Studio.Analyzer.Workflow.Interfaces;
using System.Diagnostics;

namespace UiPath.Studio.Analyzer.Workflow
{
    internal class FileLoader : IFileLoader
    {
        private readonly IFileSystem _fileSystem;

        public FileLoader(IFileSystem fileSystem) => _fileSystem = fileSystem;

        public LoadFileResult LoadFile(string fileName, CancellationToken cancellationToken)
        {
            // The result starts as failed, and only the success path clears HasErrors.
            var result = new LoadFileResult { HasErrors = true };
            cancellationToken.ThrowIfCancellationRequested();            
            using (var stream = _fileSystem.File.OpenRead(fileName))
            {
                DynamicActivity activity = null;

                try
                {
                    // The 'as' cast gives null when the loaded root is not a DynamicActivity, and
                    // that path still reports success with a null RootActivity.
                    activity = ActivityXamlServices.Load(stream) as DynamicActivity;
                    result.RootActivity = activity;
                    result.FileName = fileName;
                    result.HasErrors = false;
                    Trace.WriteLine(string.Format(LocalizationResources.strings.FileLoadSuccess, fileName));
                    return result;
                }
                catch (Exception ex)
                {
                    // Any exception from loading is turned into a localized message holding the
                    // file name and the exception text. FileName is left unset on this path.
                    result.Messages.Add(string.Format(LocalizationResources.strings.ParserGenericError, fileName, ex));
                    return result;
                }
            }
        }
    }
}

/*
 * Loads workflow XAML files into DynamicActivity objects for the database server. The constructor
 * first reads the core activity assembly list. LoadFile then parses through the custom-resolver
 * XAML loader when the current contextual reflection context is a LazyAssemblyLoadContext, and
 * otherwise through ActivityXamlServices. Any parse failure is rethrown as a ParseException that
 * names the file and the loaded workflow assemblies.
 */
using System;
using System.Activities;
using System.Activities.XamlIntegration;
using System.Linq;
using System.Runtime.Loader;
using UiPath.Studio.App.Assemblies;
using UiPath.Studio.DataBaseServer.LocalizationResources;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.Models;
using UiPath.Studio.DataBaseServer.Shared.Parser;
using UiPath.Studio.Workflow.Shared.AssemblyHandling;
using UiPath.WorkflowProcessor.Common;


namespace UiPath.Studio.DataBaseServer.Services.Workflow
{
    internal sealed class FileLoader : IFileLoader
    {
        private readonly System.IO.Abstractions.IFileSystem _fileSystem;

        public FileLoader(System.IO.Abstractions.IFileSystem fileSystem)
        {
            this._fileSystem = fileSystem;
            // The property value is discarded; it is read only so its getter runs once, when the
            // loader is built, instead of during the first parse.
            LoadPredefinedAssemblies();
        }

        public DynamicActivity LoadFile(string fileName)
        {
            try
            {
                // The lazy context is used only when it is the active contextual reflection
                // context, so the custom resolver can find assemblies through it. In both
                // branches, `as` yields null rather than throwing when the root object is not a
                // DynamicActivity.
                if (AssemblyLoadContext.CurrentContextualReflectionContext is LazyAssemblyLoadContext context)
                {
                    var xamlNode = XamlSchemaContextWithCustomResolver.TryLoadXaml(fileName, context, _fileSystem);

                    return xamlNode as DynamicActivity;
                }

                // this is a fallback that should not happening since the normal run of the application
                // has the proper context set

                return ActivityXamlServices.Load(fileName) as DynamicActivity;
            }
            catch (Exception e)
            {
                // The error text lists every loaded assembly whose full name starts with
                // "UiPath.Workflow". The joined names are followed directly by the exception text
                // with no separator, and both fill the second format slot.
                var xamlWorkflowAssemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName.StartsWith("UiPath.Workflow"));
                var errorMessage = string.Format(strings.ParserGenericError, fileName, string.Join(",", xamlWorkflowAssemblies.Select(w => w.GetName().Name)) + e.ToString());

                throw new ParseException(errorMessage, e);
            }
        }

        private static void LoadPredefinedAssemblies()
        {
            _ = ActivityAssemblyUtils.CoreActivitiesAssemblies;
        }
    }
}

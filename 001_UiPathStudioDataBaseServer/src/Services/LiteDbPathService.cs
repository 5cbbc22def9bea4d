/*
 * Holds the project folder and the database file name that the setup service reads back, and
 * derives file ids and paths from them. SetProjectFolder must run before the id and folder helpers
 * give project-relative results. SetDbFileName names the file after a short hash of the database
 * assemblies version, so a version change points to a different file. File ids are paths made
 * relative to the project folder.
 */
using System.IO.Abstractions;

using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.App.Dispose;
using UiPath.Studio.Contracts;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.DataBaseServer.Services
{
    /// <summary>
    /// This service contains common methods used between the queries and db management service
    /// <remarks>
    /// This should be a <b>singleton</b> instance since we mutate it from dataflows and we need to access the same instance
    /// </remarks>
    /// </summary>
    internal sealed class LiteDbPathService : IEditDbPathService
    {
        internal const string DbFileNamePrefix = "references-";
        internal const string DbFileNameExtension = ".db";
        private readonly IDbVersionService _dbVersionService;
        private readonly Contracts.IEnvironment _environment;
        private readonly IFileSystem _fileSystem;
        private readonly string _originalEnvironmentDirectory;

        public LiteDbPathService(
            IFileSystem fileSystem,
            Contracts.IEnvironment environment,
            IDbVersionService dbVersionService)
        {
            _fileSystem = fileSystem;
            _environment = environment;
            _dbVersionService = dbVersionService;
            _originalEnvironmentDirectory = environment.CurrentDirectory;
        }

        public string DbFileName { get; private set; }

        public string ProjectFolder { get; private set; }

        public string GetDbFolder()
        {
            // Depends on ProjectFolder having been set first.
            return _fileSystem.Path.Combine(ProjectFolder, ".local", "db");
        }

        public string GetFileId(string fileName)
        {
            // A null project folder is passed as an empty base rather than as null.
            return fileName.MakeRelative(ProjectFolder ?? string.Empty);
        }

        public string GetFileIdFromExpression(IMemberModel model)
        {
            if (string.IsNullOrEmpty(model?.DefinedExpression))
            {
                return string.Empty;
            }

            // An expression that is not a literal is returned unchanged and is not turned into a
            // file id.
            if (model.HasLiteralExpression == false)
            {
                return model.DefinedExpression;
            }

            // Literal text arrives wrapped in quotes, so "Main.xaml" becomes Main.xaml; it is then
            // rooted under ProjectFolder unless already absolute, and made relative again.
            var fileName = model.DefinedExpression.Trim('"');

            try
            {
                if (!_fileSystem.Path.IsPathRooted(fileName))
                {
                    fileName = _fileSystem.Path.Combine(ProjectFolder, fileName);
                }

                fileName = GetFileId(fileName);
            }
            catch (Exception ex)
            {
                // If path handling throws, the error is traced and whatever fileName held at that
                // point is returned, instead of failing the call.
                ex.Trace();
            }

            return fileName;
        }

        public void SetDbFileName(string dbFolder)
        {
            DbFileName = _fileSystem.Path.Combine(dbFolder, BuildDbFileName());
        }

        public string SetProjectFolder(string projectFolder)
        {
            return ProjectFolder = projectFolder;
        }

        private string BuildDbFileName()
        {
            // A null version is hashed as an empty string. Only the first 8 characters of the hash
            // are kept, which gives names like references-1a2b3c4d.db.
            var assembliesHash = (_dbVersionService.GetDbAssembliesVersion() ?? string.Empty)
                .ComputeSHA256Hash()
                .Substring(0, 8);
            return DbFileNamePrefix + assembliesHash + DbFileNameExtension;
        }

        public IDisposable BeginProjectDirectoryEnvironment()
        {
            // Returns a disposable that does nothing when disposed, so callers can wrap work in a
            // using block and the current directory stays as it is.
            return new DisposableAction(() => { });
        }
    }
}

/*
 * Prepares a project's local reference database whenever Setup is called with a project. It checks
 * the project folder, creates the database folder and fixes the database file name. It then either
 * wipes the database when its environment signature no longer matches, or drops the records of
 * files that are gone or failed to parse. Afterwards it ensures the lookup indexes and deletes
 * older database files in the same folder, keeping the current file and the newest other one.
 * Setup is the only public entry; every other method is a step it calls, and most steps trace and
 * swallow their own exceptions.
 */
using System.Diagnostics;
using System.IO.Abstractions;
using System.Text;

using UiPath.Shared;
using UiPath.Studio.DataBaseServer.DataAccess;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.Shared.Services.Interfaces;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.DataBaseServer.Services
{
    public sealed class LiteDbSetupService : IDbSetupService
    {
        private readonly IEditDbPathService _dbPathService;
        private readonly IDbRecordFactory _dbRecordFactory;
        private readonly IDbService _dbService;
        private readonly IDbVersionService _dbVersionService;
        private readonly IProjectPathsService _projectPathsService;
        private readonly IFileSystem _fileSystem;
        private DataBaseServerInitArgs _initArgs;

        public LiteDbSetupService(
            IFileSystem fileSystem,
            IEditDbPathService dbPathService,
            IDbService dbService,
            IDbRecordFactory dbRecordFactory,
            IDbVersionService dbVersionService,
            IProjectPathsService projectLocalStorageService)
        {
            _fileSystem = fileSystem;
            _dbPathService = dbPathService;
            _dbService = dbService;
            _dbRecordFactory = dbRecordFactory;
            _dbVersionService = dbVersionService;
            _projectPathsService = projectLocalStorageService;
        }

        /// <summary>
        /// Order matters here. The project folder and DbFileName must be set before anything opens,
        /// deletes or prunes database files, and indexes are created only after a possible reset so
        /// that they exist on the resulting database.
        /// </summary>
        public void Setup(DataBaseServerInitArgs initArgs)
        {
            _initArgs = initArgs;
            var projectFolder = initArgs.ProjectFolder;

            // Fail early if project folder does not exist - can happen when a project was deleted remains as a last opened project
            if (!_fileSystem.Directory.Exists(projectFolder))
            {
                // Throwing here stops Setup before any folder or file is created under a missing
                // project.
                throw new DirectoryNotFoundException(projectFolder);
            }

            _dbPathService.SetProjectFolder(projectFolder);

            // The database folder comes from the project paths service, not from the path
            // service's own GetDbFolder.
            var folder = GetDbFolder(projectFolder);
            if (!_fileSystem.Directory.Exists(folder))
            {
                _fileSystem.Directory.CreateDirectory(folder);
            }

            // Fixes DbFileName, which DeleteCurrentDbFiles and PruneStaleDatabases read later in
            // this method.
            _dbPathService.SetDbFileName(folder);

            EnsureDatabaseIsReady();

            // A reset leaves no old file data behind, so the per-file cleanup only runs when the
            // existing data was kept.
            if (!ResetDbIfProjectEnvironmentChanged(initArgs))
            {
                CleanUpDb(initArgs);
            }

            CreateIndexes();

            // Bound the number of hash DBs in this folder; if a prior crash
            // left orphan files behind, they'd otherwise live forever.
            PruneStaleDatabases();
        }

        /// <summary>
        /// Removes everything recorded for one file id: the single records keyed by the id, the
        /// chunked reference records for it, and its JSON records. It opens no transaction of its
        /// own; CleanUpDb runs it inside one.
        /// </summary>
        private static void DeleteFileData(IDbServiceContext dbContext, string id)
        {
            dbContext.DeleteById<WorkflowDbRecord>(id);
            dbContext.DeleteById<DetectChangesDbRecord>(id);
            dbContext.DeleteById<FileHashDbRecord>(id);
            dbContext.DeleteChunks<FileReferenceDbRecord>(id);
            dbContext.DeleteChunks<ObjectReferenceDbRecord>(id);
            dbContext.DeleteChunks<ActivityReferenceDbRecord>(id);
            dbContext.DeleteChunks<VariableReferenceDbRecord>(id);
            dbContext.DeleteChunks<PackageBindingReferenceDbRecord>(id);
            dbContext.DeleteJsonRecordsForFile(id);
        }

        /// <summary>
        /// Uses the DetectChangesDbRecord entries as the list of known files, and drops the data of
        /// any file that had a parse error or no longer exists under the project folder.
        /// </summary>
        private void CleanUpDb(DataBaseServerInitArgs initArgs)
        {
            try
            {
                Trace.TraceInformation("Exec CleanUpDb");
                using var dbContext = _dbService.CreateContext(readOnly: false);
                // Materialised with ToList before the transaction starts, so the loop walks a
                // fixed list while records are being deleted.
                var records = dbContext.FindAll<DetectChangesDbRecord>().ToList();
                var projectFolder = initArgs.ProjectFolder;
                using (var trans = dbContext.BeginTrans())
                {
                    foreach (var record in records)
                    {
                        try
                        {
                            // Stored names may look like ./Flows/Main.xaml. Leading dots and
                            // slashes are stripped so that Combine yields
                            // <project>/Flows/Main.xaml, instead of returning the name alone
                            // because it looks rooted.
                            var fullPath = _fileSystem.Path.Combine(projectFolder, record.FileName.TrimStart('.', '/'));
                            if (record.HasParseError || !_fileSystem.File.Exists(fullPath))
                            {
                                DeleteFileData(dbContext, record.FileName); // this will delete all references to that file
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one record is traced and the loop goes on, so one bad
                            // entry does not block the commit for the rest.
                            ex.Trace($"CleanUpDb: {record.FileName}");
                        }
                    }

                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        /// <summary>
        /// Each reference type gets a plain index on the invoking file name, plus JSON-path indexes
        /// over every element of its References array. These serve lookups by referenced file,
        /// object id, class name, activity type id or reference id. JSON records are indexed by
        /// file name and key.
        /// </summary>
        private void CreateIndexes()
        {
            using var dbContext = _dbService.CreateContext(readOnly: false);
            using var trans = dbContext.BeginTrans();

            // File reference
            dbContext.EnsureIndex<FileReferenceDbRecord, string>(record => record.InvokerFileName);
            dbContext.EnsureIndex<FileReferenceDbRecord>("FileReference_ReferencedFileName", "$.References[*].ReferencedFileName");

            // Object references
            dbContext.EnsureIndex<ObjectReferenceDbRecord, string>(record => record.InvokerFileName);
            dbContext.EnsureIndex<ObjectReferenceDbRecord>("ObjectReference_ObjectId", "$.References[*].ObjectId");

            // Activity references
            dbContext.EnsureIndex<ActivityReferenceDbRecord, string>(record => record.InvokerFileName);
            dbContext.EnsureIndex<ActivityReferenceDbRecord>("ActivityReference_ClassName", "$.References[*].ClassName");
            dbContext.EnsureIndex<ActivityReferenceDbRecord>("ActivityReference_ActivityTypeId", "$.References[*].ActivityTypeId");

            // Variable references
            dbContext.EnsureIndex<VariableReferenceDbRecord, string>(record => record.InvokerFileName);
            dbContext.EnsureIndex<VariableReferenceDbRecord>("VariableReference_Id", "$.References[*].Id");

            // Package binding references
            dbContext.EnsureIndex<PackageBindingReferenceDbRecord, string>(record => record.InvokerFileName);
            dbContext.EnsureIndex<PackageBindingReferenceDbRecord>("PackageBindingReference_Id", "$.References[*].Id");

            // JsonDbRecords
            dbContext.EnsureIndex<JsonDbRecord, string>(record => record.FileName);
            dbContext.EnsureIndex<JsonDbRecord, string>(record => record.Key);

            // All EnsureIndex calls are committed together in this one transaction.
            trans.Commit();
        }

        /// <summary>
        /// Removes the current DB hash-file plus its companion log sidecar.
        /// </summary>
        private void DeleteCurrentDbFiles()
        {
            SafeDeleteWithLog(_dbPathService.DbFileName);
        }

        /// <summary>
        /// Deletes the database file and then its -log sidecar. Each delete is attempted
        /// separately, so a failure on one does not skip the other.
        /// </summary>
        private void SafeDeleteWithLog(string dbFilePath)
        {
            SafeDelete(dbFilePath);
            SafeDelete(GetLogSidecarPath(dbFilePath));
        }

        /// <summary>
        /// A missing file is not an error. Any exception while checking or deleting is traced and
        /// swallowed.
        /// </summary>
        private void SafeDelete(string filePath)
        {
            try
            {
                if (_fileSystem.File.Exists(filePath))
                {
                    _fileSystem.File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                ex.Trace($"SafeDelete: {filePath}");
            }
        }

        /// <summary>
        /// Inserts -log before the extension, so C:\p\db\references-1a2b3c4d.db becomes
        /// C:\p\db\references-1a2b3c4d-log.db. A path with no directory part gets an empty
        /// directory.
        /// </summary>
        private string GetLogSidecarPath(string dbFilePath)
        {
            var dir = _fileSystem.Path.GetDirectoryName(dbFilePath) ?? string.Empty;
            var name = _fileSystem.Path.GetFileNameWithoutExtension(dbFilePath);
            var ext = _fileSystem.Path.GetExtension(dbFilePath);
            return _fileSystem.Path.Combine(dir, name + "-log" + ext);
        }

        /// <summary>
        /// Deletes the references-*.db files (and matching -log.db) in the local
        /// db folder except the one the service is currently using and the most
        /// recently modified other one. Keeps "current + one" so a quick toggle
        /// between two configurations does not pay a full rebuild,
        /// but still bounds disk usage.
        /// </summary>
        private void PruneStaleDatabases()
        {
            try
            {
                var currentFile = _dbPathService.DbFileName;
                var folder = _fileSystem.Path.GetDirectoryName(currentFile);
                // There is nothing to prune when DbFileName has no directory part or the folder is
                // missing.
                if (string.IsNullOrEmpty(folder) || !_fileSystem.Directory.Exists(folder))
                {
                    return;
                }

                // Candidates are main database files only, with sidecars and the current file
                // excluded, ordered newest first by last write time. A file whose time cannot be
                // read sorts last as DateTime.MinValue.
                var siblings = _fileSystem.Directory
                    .EnumerateFiles(folder)
                    .Where(IsReferencesDbFile)
                    .Where(p => !IsLogSidecar(p))
                    .Where(p => !PathComparer.OrdinalIgnoreCase.Equals(p, currentFile))
                    .Select(p => new { Path = p, Modified = SafeGetLastWriteTimeUtc(p) })
                    .OrderByDescending(x => x.Modified)
                    .ToList();

                // Keep the current + most recent sibling; drop the rest.
                foreach (var stale in siblings.Skip(1))
                {
                    // Example: with the current file plus siblings A, B and C, where A is newest,
                    // the current file and A are kept, and B and C are deleted with their -log
                    // files. With zero or one sibling nothing is deleted.
                    SafeDeleteWithLog(stale.Path);
                }
            }
            catch (Exception ex)
            {
                ex.Trace("PruneStaleDatabases");
            }
        }

        /// <summary>
        /// Accepts .db files named references-* or exactly references.db, ignoring case. Sidecars
        /// such as references-1a2b3c4d-log.db also pass this check and are filtered out by
        /// IsLogSidecar.
        /// </summary>
        private bool IsReferencesDbFile(string path)
        {
            var name = _fileSystem.Path.GetFileName(path);
            if (string.IsNullOrEmpty(name) || !name.EndsWith(".db", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Match both the current hash-prefixed naming and the legacy
            // unprefixed "references.db" in case an older install left one.
            return name.StartsWith("references-", StringComparison.OrdinalIgnoreCase) ||
                   name.Equals("references.db", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks the name without its extension, so references-1a2b3c4d-log.db counts as a sidecar
        /// and references-1a2b3c4d.db does not.
        /// </summary>
        private bool IsLogSidecar(string path)
        {
            var nameNoExt = _fileSystem.Path.GetFileNameWithoutExtension(path);
            return !string.IsNullOrEmpty(nameNoExt) &&
                   nameNoExt.EndsWith("-log", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Any failure reading the time yields DateTime.MinValue instead of throwing out of the
        /// LINQ pipeline in PruneStaleDatabases.
        /// </summary>
        private DateTime SafeGetLastWriteTimeUtc(string path)
        {
            try
            {
                return _fileSystem.File.GetLastWriteTimeUtc(path);
            }
            catch
            {
                return DateTime.MinValue;
            }
        }

        private string GetDbFolder(string projectFolder)
        {
            var localStorageFolder = _projectPathsService.GetLocalStoragePath(projectFolder, nameof(GetDbFolder));
            return _fileSystem.Path.Combine(localStorageFolder, "db");
        }

        /// <summary>
        /// The assemblies list is sorted first, so the same set given in a different order yields
        /// the same signature. A change in the version, the UI culture or any assembly string
        /// yields a different hash, and a null list adds nothing.
        /// </summary>
        private string GetEnvironmentSignature(DataBaseServerInitArgs initArgs)
        {
            var sb = new StringBuilder();
            sb.AppendLine(_dbVersionService.GetDbAssembliesVersion().ToString());
            sb.AppendLine(initArgs.UiCultureName);

            initArgs.Assemblies?.OrderBy(f => f).ForEach(asm => sb.AppendLine(asm));

            return sb.ToString().ComputeSHA256Hash();
        }

        /// <summary>
        /// Returns false only when a stored metadata record carries exactly this signature. A
        /// missing record, a different signature or a failed read all lead to deleting the current
        /// file and writing a new metadata record, and the method then returns true even if that
        /// step failed.
        /// </summary>
        private bool ResetDbIfProjectEnvironmentChanged(DataBaseServerInitArgs initArgs)
        {
            var environmentSignature = GetEnvironmentSignature(initArgs);
            try
            {
                using (var dbContext = _dbService.CreateContext(readOnly: true))
                {
                    var metaDataRecord = dbContext.FirstOrDefault<MetadataDbRecord>();
                    if (metaDataRecord != null && environmentSignature.Equals(metaDataRecord.EnvironmentSignature))
                    {
                        return false; // no operation needed
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(ResetDbIfProjectEnvironmentChanged));
            }

            // Drop the current DB file (and its log sidecar) on env/version changes.
            try
            {
                DeleteCurrentDbFiles();

                using (var dbContext = _dbService.CreateContext(false))
                {
                    var metadataDbRecord = _dbRecordFactory.CreateMetadataRecord(environmentSignature);
                    // The record is created from the same signature that the next Setup compares
                    // with the stored EnvironmentSignature.
                    dbContext.InsertOrUpdate(metadataDbRecord, environmentSignature);
                }
            }
            catch (Exception ex)
            {
                ex.Trace($"{nameof(ResetDbIfProjectEnvironmentChanged)} @delete");
            }

            return true;
        }

        /// <summary>
        /// Opens and disposes a writable context once, ignoring any exception, before the signature
        /// check opens a read-only one.
        /// </summary>
        private void EnsureDatabaseIsReady()
        {
            try
            {
                using var _ = _dbService.CreateContext(false);
                return;
            }
            catch
            {
                // ignored
            }
        }
    }
}

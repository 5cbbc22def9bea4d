/*
 * Checks command-line options before compilation and adjusts them in place. It validates the
 * version string, strips a single leading separator from the project and output folders on
 * Windows, requires the project folder to exist, and creates the output folder if missing. It also
 * rejects library names with characters invalid in file names. Failures are thrown as
 * `CliArgumentValidationException`.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UiPath.ActivityCompiler.CommandLine.Options;
using UiPath.ActivityCompiler.Properties;
using UiPath.ActivityCompiler.Utils;
using UiPath.Shared;
using UiPath.WorkflowProcessor.Common.Exceptions;
using UiPath.WorkflowProcessor.Common.Logging;
using UiPath.WorkflowProcessor.Common.Preprocessing;

namespace UiPath.ActivityCompiler.CommandLine.Utils
{
    public static class ArgumentsValidator
    {
        /// <summary>
        /// Matches one directory separator at the start, but only when the path does not start with
        /// two of them. On Windows, "\C:\proj" becomes "C:\proj", while a UNC path such as
        /// "\\server\share" is left unchanged.
        /// </summary>
        private static readonly string RegexSingleLeadingSeparator =
            $"^(?![{Regex.Escape(Path.DirectorySeparatorChar.ToString())}{Regex.Escape(Path.AltDirectorySeparatorChar.ToString())}]{{2}})[{Regex.Escape(Path.DirectorySeparatorChar.ToString())}{Regex.Escape(Path.AltDirectorySeparatorChar.ToString())}]";

        /// <summary>
        /// Order matters: the version is checked first, and the folders are rewritten before
        /// anything else reads them.
        /// </summary>
        internal static void ValidateArguments(LoggingScope scope, CommandLineOptions programArgs)
        {
            ValidateVersion(programArgs);
            ValidateAndNormalizeFolders(scope, programArgs);
            ValidateLibraryName(programArgs);
        }

        private static void ValidateAndNormalizeFolders(LoggingScope scope, CommandLineOptions programArgs)
        {
            if (!string.IsNullOrWhiteSpace(programArgs.ProjectDirectory))
            {
                // Invoke only on Windows paths
                if (DotNetUtils.IsWindows)
                {
                    // PathNormalization doesn't function properly on Windows paths
                    programArgs.ProjectDirectory = NormalizeFolder(programArgs.ProjectDirectory);
                }

                // The project folder must already exist; unlike the output folder, it is never
                // created.
                if (!Directory.Exists(programArgs.ProjectDirectory))
                {
                    throw new CliArgumentValidationException(string.Format(
                        Resources.Program_ValidateFolders_Specified_path_to_compile_invalid_,
                        programArgs.ProjectDirectory));
                }
            }

            if (!string.IsNullOrWhiteSpace(programArgs.OutputFolder))
            {
                // Invoke only on Windows paths
                if (DotNetUtils.IsWindows)
                {
                    // PathNormalization doesn't function properly on Windows paths
                    programArgs.OutputFolder = NormalizeFolder(programArgs.OutputFolder);
                }

                // A missing output folder is logged and then created. Any creation failure is
                // rethrown as a validation error that includes the original message.
                if (!Directory.Exists(programArgs.OutputFolder))
                {
                    scope.Logger.WriteLine(
                        string.Format(Resources.Program_ValidateAndNormalizeFolders_Specified_output_folder_does_not_exists_,
                            programArgs.OutputFolder), Categories.Initialization);
                    try
                    {
                        Directory.CreateDirectory(programArgs.OutputFolder);
                    }
                    catch (Exception e)
                    {
                        throw new CliArgumentValidationException(
                            string.Format(Resources.Program_ValidateAndNormalizeFolders_Unable_to_create_output_folder_,
                                programArgs.OutputFolder, e.Message));
                    }
                }
            }
        }

        private static string NormalizeFolder(string folder)
        {
            // Removes at most one leading separator, because the pattern is anchored to the start
            // of the string.
            return Regex.Replace(folder, RegexSingleLeadingSeparator, string.Empty);
        }

        private static void ValidateVersion(CommandLineOptions programArgs)
        {
            // An empty or whitespace version is accepted and skips parsing.
            if (string.IsNullOrWhiteSpace(programArgs.Version))
            {
                return;
            }

            if (!VersionUtils.TryParse(programArgs.Version, out _))
            {
                throw new CliArgumentValidationException(
                    string.Format(Resources.Program_ValidateVersion_Specified_version_is_invalid_));
            }
        }

        private static void ValidateLibraryName(CommandLineOptions programArgs)
        {
            // Any invalid characters found are joined into the error message so the user sees
            // which ones to remove.
            var invalidChars = WfDocUtils.GetInvalidFileCharacters(programArgs.LibraryName);
            if (invalidChars.Length != 0)
            {
                throw new CliArgumentValidationException(string.Format(Resources.Program_ValidateLibraryName_Invalid_characters_in_the_library_name_, new string(invalidChars)));
            }
        }
    }
}

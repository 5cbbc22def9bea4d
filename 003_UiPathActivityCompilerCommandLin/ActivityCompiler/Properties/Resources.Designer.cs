using System.Globalization;
using System.Resources;

namespace UiPath.ActivityCompiler.Properties
{
    /// <summary>The compiler's messages, read from Resources.resx in the UI culture.</summary>
    public static class Resources
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.ActivityCompiler.Properties.Resources", typeof(Resources).Assembly);

        public static CultureInfo Culture { get; set; }

        /// <summary>Looks up a localized string similar to Invalid arguments:.</summary>
        public static string Program_ValidateArguments_InvalidArguments => ResourceManager.GetString("Program_ValidateArguments_InvalidArguments", Culture);

        /// <summary>Looks up a localized string similar to The specified path to compile is invalid: {0}.</summary>
        public static string Program_ValidateFolders_Specified_path_to_compile_invalid_ => ResourceManager.GetString("Program_ValidateFolders_Specified_path_to_compile_invalid_", Culture);

        /// <summary>Looks up a localized string similar to The specified output folder does not exist, creating it: {0}.</summary>
        public static string Program_ValidateAndNormalizeFolders_Specified_output_folder_does_not_exists_ => ResourceManager.GetString("Program_ValidateAndNormalizeFolders_Specified_output_folder_does_not_exists_", Culture);

        /// <summary>Looks up a localized string similar to Unable to create the output folder {0}: {1}.</summary>
        public static string Program_ValidateAndNormalizeFolders_Unable_to_create_output_folder_ => ResourceManager.GetString("Program_ValidateAndNormalizeFolders_Unable_to_create_output_folder_", Culture);

        /// <summary>Looks up a localized string similar to The specified version is invalid..</summary>
        public static string Program_ValidateVersion_Specified_version_is_invalid_ => ResourceManager.GetString("Program_ValidateVersion_Specified_version_is_invalid_", Culture);

        /// <summary>Looks up a localized string similar to Invalid characters in the library name: {0}.</summary>
        public static string Program_ValidateLibraryName_Invalid_characters_in_the_library_name_ => ResourceManager.GetString("Program_ValidateLibraryName_Invalid_characters_in_the_library_name_", Culture);
    }
}

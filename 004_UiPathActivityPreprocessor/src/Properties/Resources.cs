using System.Globalization;
using System.Resources;

namespace UiPath.ActivityPreprocessor.Properties;

/// <summary>The preprocessor's messages, from Resources.resx, in the current UI culture.</summary>
internal static class Resources
{
    private static ResourceManager _resourceManager;

    internal static ResourceManager ResourceManager
        => _resourceManager ??= new ResourceManager("UiPath.ActivityPreprocessor.Properties.Resources", typeof(Resources).Assembly);

    internal static CultureInfo Culture { get; set; }

    /// <summary>The arguments are not valid:</summary>
    internal static string Program_ValidateArguments_InvalidArguments => ResourceManager.GetString(nameof(Program_ValidateArguments_InvalidArguments), Culture);

    /// <summary>{0} has no execution template; it is left as it is.</summary>
    internal static string MergeRequest_NoTemplate => ResourceManager.GetString(nameof(MergeRequest_NoTemplate), Culture);

    /// <summary>The execution template {0} has no {1} element to put the workflow in.</summary>
    internal static string TemplatedWorkflowBuilder_NoPlaceholder => ResourceManager.GetString(nameof(TemplatedWorkflowBuilder_NoPlaceholder), Culture);

    /// <summary>Wrote {0}</summary>
    internal static string FileWritten => ResourceManager.GetString(nameof(FileWritten), Culture);
}

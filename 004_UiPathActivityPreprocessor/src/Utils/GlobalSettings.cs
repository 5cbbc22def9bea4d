namespace UiPath.ActivityPreprocessor.Utils;

/// <summary>Settings of the current run that every step may read.</summary>
public static class GlobalSettings
{
    /// <summary>The target framework of the project being preprocessed, as the options file names it.</summary>
    public static string TargetFramework { get; set; }
}

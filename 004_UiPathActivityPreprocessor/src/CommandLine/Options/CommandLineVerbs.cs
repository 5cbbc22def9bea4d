/*
 * Holds the verb name that selects the preprocessor's run command.
 */
namespace UiPath.ActivityPreprocessor.CommandLine.Options;

public static class CommandLineVerbs
{
    public const string Run = "run";
}

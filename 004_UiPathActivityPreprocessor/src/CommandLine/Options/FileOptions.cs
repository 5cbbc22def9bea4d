/*
 * Defines the run verb's arguments for the command-line parser: one required option giving the
 * preprocessor options file path.
 */
using CommandLine;

namespace UiPath.ActivityPreprocessor.CommandLine.Options;

[Verb(CommandLineVerbs.Run)]
public class FileOptions
{
    [Option('o', "optionsFile", Required = true, HelpText = "Path to the preprocessor options file.")]
    public string OptionsFile { get; set; }
}

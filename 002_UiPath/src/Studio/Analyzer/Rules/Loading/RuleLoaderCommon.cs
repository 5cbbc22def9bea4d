/*
 * Shared helpers that find rule assemblies, either in the Rules folder beside the executing
 * assembly or in a caller-given folder with an optional file filter. Both hand the loading to an
 * IDirectoryAssemblyLoader and return an empty collection when the folder does not exist.
 */
using System.IO.Abstractions;
using System.Reflection;
using UiPath.Shared;
using UiPath.Studio.Analyzer.AssemblyLoading;
using Exception = System.Exception;

namespace UiPath.Studio.Analyzer.Rules.Loading;

public static class RuleLoaderCommon
{
    internal const string RuleFolderName = "Rules";
    private const string Net472FolderName = "\\net472";
    
    public static IReadOnlyCollection<Assembly> GetBinFolderRules(IFileSystem fileSystem, IDirectoryAssemblyLoader directoryLoader)
    {
        // The executing assembly is the one holding this class, so the search starts from its own
        // bin directory.
        var binDirectory = fileSystem.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        var ruleFolderPath = fileSystem.Path.Combine(binDirectory, RuleFolderName);
            
        var assemblyList = new List<Assembly>();
        // This helper has no catch, so errors from the directory loader reach the caller.
        if (fileSystem.Directory.Exists(ruleFolderPath))
        {
            assemblyList.AddRange(directoryLoader.GetAssemblies(ruleFolderPath));
        }
            
        return assemblyList;
    }
    
    public static IReadOnlyCollection<Assembly> GetAdditionalRulesFolderAssembly(string? additionalRuleFolder, string? fileFilter, IFileSystem fileSystem, IDirectoryAssemblyLoader directoryLoader)
    {
        try
        {
            // A missing folder gives an empty array, and so does any exception, which is traced
            // first.
            if (fileSystem.Directory.Exists(additionalRuleFolder))
            {
                return directoryLoader.GetAssemblies(additionalRuleFolder, fileFilter);
            }
        }
        catch (Exception e)
        {
            e.Trace();
        }

        return Array.Empty<Assembly>();
    }
}

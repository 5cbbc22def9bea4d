// Stand-in for the designer's assembly contexts (UiPath.Studio.App.Assemblies): the context a project's
// assemblies are loaded into, which this process never enters.
using System.Runtime.Loader;

namespace UiPath.Studio.App.Assemblies;

public class LazyAssemblyLoadContext(string name) : AssemblyLoadContext(name, isCollectible: true)
{
}

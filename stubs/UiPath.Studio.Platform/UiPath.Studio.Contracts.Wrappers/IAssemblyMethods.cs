// Stand-in for the platform's wrapper contracts (UiPath.Studio.Contracts.Wrappers): the programs only register it.
namespace UiPath.Studio.Contracts.Wrappers;

public interface IAssemblyMethods
{
}

// Stand-in for the platform's contracts (UiPath.Studio.Contracts): the process environment.
namespace UiPath.Studio.Contracts;

public interface IEnvironment
{
    string CurrentDirectory { get; }
}

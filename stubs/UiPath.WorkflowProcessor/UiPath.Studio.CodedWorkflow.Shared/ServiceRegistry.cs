// Stand-in for the coded-workflow shared library's registry (UiPath.Studio.CodedWorkflow.Shared).
using UiPath.Studio.Contracts;

namespace UiPath.Studio.CodedWorkflow.Shared;

public static class ServiceRegistry
{
    /// <summary>
    /// Registers the shared coded-workflow services. The programs here resolve none of them (each registers
    /// what it resolves itself), so the stand-in registers nothing; <paramref name="isStandalone"/> says
    /// whether the caller runs as its own process.
    /// </summary>
    public static void Register(IServiceLocator serviceLocator, bool isStandalone)
    {
    }
}

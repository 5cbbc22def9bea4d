// Stand-in for the designer's generated assemblies (UiPath.Studio.JitAssemblyCompiler.Interfaces).
using System.Reflection;

namespace UiPath.Studio.JitAssemblyCompiler.Interfaces;

public interface IJitAssemblyRegistry
{
    /// <summary>Whether the assembly is an older build of a generated assembly that a newer one replaced.</summary>
    bool IsDiscardedJitAssembly(Assembly assembly);
}

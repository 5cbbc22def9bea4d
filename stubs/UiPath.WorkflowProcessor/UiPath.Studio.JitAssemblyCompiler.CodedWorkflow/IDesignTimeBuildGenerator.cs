// Stand-in for the design-time build contract (UiPath.Studio.JitAssemblyCompiler.CodedWorkflow).
// Only registered by the preprocessor; no member is called.
namespace UiPath.Studio.JitAssemblyCompiler.CodedWorkflow;

public interface IDesignTimeBuildGenerator
{
}

// Stand-in for the coded-workflow design-time build generator (UiPath.Studio.CodedWorkflow.Shared.Services.Jit).
// Only registered by the preprocessor; nothing resolves it.
using UiPath.Studio.JitAssemblyCompiler.CodedWorkflow;

namespace UiPath.Studio.CodedWorkflow.Shared.Services.Jit;

public class DesignTimeBuildGenerator : IDesignTimeBuildGenerator
{
}

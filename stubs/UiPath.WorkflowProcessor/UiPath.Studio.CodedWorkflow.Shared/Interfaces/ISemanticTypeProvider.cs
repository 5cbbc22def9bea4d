// Stand-in for the coded-workflow shared library (UiPath.Studio.CodedWorkflow.Shared.Interfaces).
// Only registered (as a factory that gives none) by the programs here; no member is called.
namespace UiPath.Studio.CodedWorkflow.Shared.Interfaces;

public interface ISemanticTypeProvider
{
}

// Stand-in for the platform's contracts (UiPath.Studio.Contracts.Variables).
namespace UiPath.Studio.Contracts.Variables;

public enum SearchableVariableType
{
    LocalVariable,
    GlobalVariable,
    GlobalConstant,
}

// Stand-in for the platform's URL service contract (UiPath.Studio.Contracts.Utils): where a rule's help page is.
namespace UiPath.Studio.Contracts.Utils;

public interface IUrlService
{
    string GetRulesHelpUrl(Version version, string ruleId);
    string GetCodedRulesHelpUrl(Version version, string ruleId);
}

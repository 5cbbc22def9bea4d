// Stand-in for the platform's URL service (UiPath.Studio.App.URL): help pages of rules, per product version.
using UiPath.Studio.Contracts.Utils;

namespace UiPath.Studio.App.URL;

public sealed class DevelopmentUrlService : IUrlService
{
    private const string DocumentationRoot = "https://docs.invalid/analyzer";

    public string GetRulesHelpUrl(Version version, string ruleId) => $"{DocumentationRoot}/{version.Major}.{version.Minor}/rules/{ruleId?.ToLowerInvariant()}";

    public string GetCodedRulesHelpUrl(Version version, string ruleId) => $"{DocumentationRoot}/{version.Major}.{version.Minor}/coded-rules/{ruleId?.ToLowerInvariant()}";
}

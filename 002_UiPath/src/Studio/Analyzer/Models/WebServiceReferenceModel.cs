/*
 * Settable holder for one web service reference; Assemblies starts as an empty list, not null.
 */
namespace UiPath.Studio.Analyzer.Models;

internal sealed class WebServiceReferenceModel : IWebServiceRerefence
{
    public string Name { get; set; }
    public string WebDocumentUri { get; set; }
    public string WebServiceType { get; set; }
    public IReadOnlyCollection<string> Assemblies { get; set; } = new List<string>();
}

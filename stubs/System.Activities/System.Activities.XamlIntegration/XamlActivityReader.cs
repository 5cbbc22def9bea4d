// Stand-in for the workflow runtime's XAML reading: turns workflow XAML into activity objects.
namespace System.Activities.XamlIntegration;

internal sealed class XamlActivityReader
{
    public Activity Load(Stream stream) => throw new NotSupportedException();
}

/*
 * Contract that supplies the referenced assembly paths used during assembly resolution.
 */
namespace UiPath.Studio.AssemblyCompilerHost.Services
{
    public interface IPackagerAssemblyResolver
    {
        void Initialize(IEnumerable<string> referencedAssemblies);
        
    }
}

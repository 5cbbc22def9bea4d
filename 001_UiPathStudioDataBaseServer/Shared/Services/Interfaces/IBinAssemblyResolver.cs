namespace UiPath.Studio.DataBaseServer.Shared.Services.Interfaces;

/// <summary>Resolves assemblies that activity packages reference from the folders the packages were loaded from.</summary>
public interface IBinAssemblyResolver
{
    void Enable();
}

// Stand-in for the platform's service locator contracts (UiPath.Studio.Contracts).
namespace UiPath.Studio.Contracts;

/// <summary>Lifetime of a registration, as the five registries use them.</summary>
public enum RegistrationType
{
    /// <summary>One shared instance; the lifetime of a registration that names none.</summary>
    Singleton,
    /// <summary>A new instance for every resolve, factory call or injection.</summary>
    Transient,
    /// <summary>One instance per resolve: the locator opens no longer-lived scope, so each resolve or factory call gets its own.</summary>
    Scoped,
    /// <summary>A new instance for every resolve, factory call or injection.</summary>
    AlwaysNewInstance,
}

/*
 * Looks up binding definitions by activity type, and has a Reset operation.
 */
using UiPath.StudioWeb.StudioCommon.Bindings.Json;

namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

public interface IPackageBindingsMetadataRepository
{
    bool TryGetPackageBindingMetadatas(Type activityType, out IReadOnlyList<BindingDef> bindingDef);

    void Reset();
}

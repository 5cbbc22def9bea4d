// Stand-in for the workflow designer library's view-state and metadata types: the IdRef attached property, the
// metadata-registration interface, the core designers' registration and the model item.
using System.Xaml;

namespace System.Activities.Presentation
{
    public static class WorkflowViewState
    {
        private const string IdRefName = "WorkflowViewState.IdRef";

        /// <summary>The designer id of a workflow element (e.g. "Sequence_1"), or null.</summary>
        public static string GetIdRef(object instance) => AttachedProperties.TryGet(instance, IdRefName, out var value) ? value as string : null;

        public static void SetIdRef(object instance, string value) => AttachedProperties.Set(instance, IdRefName, value);
    }
}

namespace System.Activities.Presentation.Metadata
{
    /// <summary>Implemented by activity packages to register their designer metadata.</summary>
    public interface IRegisterMetadata
    {
        void Register();
    }
}

namespace System.Activities.Presentation.Model
{
    /// <summary>A designer's view of one workflow object; only named in signatures here.</summary>
    public abstract class ModelItem
    {
    }
}

namespace System.Activities.Core.Presentation
{
    /// <summary>Registers the designers of the core activities; with no designers here there is nothing to register.</summary>
    public sealed class DesignerMetadata : System.Activities.Presentation.Metadata.IRegisterMetadata
    {
        public void Register()
        {
        }
    }
}

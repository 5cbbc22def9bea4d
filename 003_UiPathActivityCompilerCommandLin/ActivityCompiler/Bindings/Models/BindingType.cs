/*
 * Kind of a Binding, fixed when the binding is constructed.
 */
namespace UiPath.ActivityCompiler.Bindings.Models
{
    public enum BindingType
    {
        Connection,
        Resource
    }
}

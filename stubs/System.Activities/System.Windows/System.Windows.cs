// Stand-in for the WPF types the programs name: the content-property and xmlns attributes that the XAML loader reads,
// a dispatcher that runs work on the calling thread, and FrameworkElement as a bare type. WPF itself is not rebuilt.
namespace System.Windows.Markup
{
    /// <summary>Names the property that an element's child content goes to.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute() { }
        public ContentPropertyAttribute(string name) => Name = name;
        public string Name { get; }
    }

    /// <summary>Maps an XML namespace of XAML to a CLR namespace of the assembly that carries the attribute.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class XmlnsDefinitionAttribute : Attribute
    {
        public XmlnsDefinitionAttribute(string xmlNamespace, string clrNamespace)
        {
            XmlNamespace = xmlNamespace;
            ClrNamespace = clrNamespace;
        }

        public string XmlNamespace { get; }
        public string ClrNamespace { get; }
    }
}

namespace System.Windows
{
    public class FrameworkElement
    {
    }
}

namespace System.Windows.Threading
{
    public enum DispatcherPriority
    {
        ApplicationIdle = 2,
        Background = 4,
        Normal = 9,
        Send = 10
    }

    /// <summary>Runs work on the calling thread: there is no message loop to hand it to.</summary>
    public sealed class Dispatcher
    {
        [ThreadStatic] private static Dispatcher _current;

        private Dispatcher() { }

        /// <summary>The dispatcher of the calling thread, made on first use.</summary>
        public static Dispatcher CurrentDispatcher => _current ??= new Dispatcher();

        public void Invoke(Action callback) => callback();

        public TResult Invoke<TResult>(Func<TResult> callback) => callback();

        /// <summary>There is no message loop to end.</summary>
        public void BeginInvokeShutdown(DispatcherPriority priority)
        {
        }
    }
}

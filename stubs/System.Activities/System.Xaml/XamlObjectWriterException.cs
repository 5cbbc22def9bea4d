// Stand-in for the XAML services' System.Xaml types the programs name: the object-writer error and the schema context.
namespace System.Xaml;

/// <summary>Thrown when XAML content can't become objects, e.g. an element whose type can't be found.</summary>
public class XamlObjectWriterException : Exception
{
    public XamlObjectWriterException() { }
    public XamlObjectWriterException(string message) : base(message) { }
    public XamlObjectWriterException(string message, Exception innerException) : base(message, innerException) { }
}

/// <summary>The set of types XAML names resolve to: the loaded assemblies and those found by name.</summary>
public class XamlSchemaContext
{
}

using System.IO.Abstractions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.AssemblyCompilerHost.Utilities
{
    public static class ServiceRegistry
    {
        /// <summary>
        /// Only on non-Windows systems is IFileSystem decorated with PortableFileSystem. On Windows
        /// the registration is left untouched.
        /// </summary>
        public static void RegisterPortableFileSystem(IServiceLocator serviceLocator)
        {
            if (!PortableUtils.IsWindows)
            {
                serviceLocator.RegisterDecorator<IFileSystem, PortableFileSystem>();
            }
        }
    }
}

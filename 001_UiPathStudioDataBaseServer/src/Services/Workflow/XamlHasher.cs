/*
 * Hashes workflow XAML with SHA-256 after stripping designer view-state markup, so that markup
 * does not affect the hash. The file is parsed into an XElement, matching elements and attributes
 * are removed, and the rest is serialized without formatting and hashed as UTF-8 bytes. A single
 * SHA256 instance serves every call and is released by Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using UiPath.Shared;

namespace UiPath.Studio.DataBaseServer.Services.Workflow
{
    public sealed class XamlHasher : IXamlHashingService
    {
        private readonly HashAlgorithm _hashAlg = SHA256.Create();

        private const string Sap = "http://schemas.microsoft.com/netfx/2009/xaml/activities/presentation";
        private const string Sap2010 = "http://schemas.microsoft.com/netfx/2010/xaml/activities/presentation";
        private const string IdRef = "WorkflowViewState.IdRef";

        /// <summary>
        /// Returns an empty array instead of null when the file cannot be read or parsed.
        /// </summary>
        public byte[] ComputeHash(string fileName) => ComputeHash((FileInfoBase)new FileSystem().FileInfo.New(fileName)) ?? [];

        public byte[] ComputeHash(FileInfoBase file)
        {
            XElement xamlMarkup;

            try
            {
                using (var stream = file.OpenRead())
                {
                    xamlMarkup = XElement.Load(stream);
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
                // Read and parse failures are traced and reported as null.
                return null;
            }

            RemoveViewStateElementsAndAttributes(xamlMarkup);

            return _hashAlg.ComputeHash(Encoding.UTF8.GetBytes(xamlMarkup.ToString(SaveOptions.DisableFormatting)));
        }

        private static void RemoveViewStateElementsAndAttributes(XElement root)
        {
            root.DescendantsAndSelf().Where(el => Filter(el.Name)).Remove();
            root.DescendantsAndSelf().Attributes().Where(el => Filter(el.Name)).Remove();
        }

        /// <summary>
        /// Matches everything in the Sap namespace, and everything in the Sap2010 namespace except
        /// the IdRef name, which is kept and so still counts in the hash.
        /// </summary>
        private static bool Filter(XName name) =>
            name.Namespace == Sap || name.Namespace == Sap2010 && name.LocalName != IdRef;

        public void Dispose()
        {
            _hashAlg.Dispose();
        }
    }
}

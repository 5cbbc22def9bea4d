/*
 * Contract for hashing a file given as a file object or a name; implementations are disposable.
 */
using System;
using System.IO.Abstractions;

namespace UiPath.Studio.DataBaseServer.Services.Workflow
{
    public interface IXamlHashingService : IDisposable
    {
        byte[] ComputeHash(FileInfoBase file);

        byte[] ComputeHash(string fileName);
    }
}

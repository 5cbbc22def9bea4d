/*
 * Declares access to the current application version.
 */
using System;

namespace UiPath.Studio.Analyzer.Service
{
    public interface IApplicationInfoService
    {
        Version CurrentVersion { get; }
    }
}

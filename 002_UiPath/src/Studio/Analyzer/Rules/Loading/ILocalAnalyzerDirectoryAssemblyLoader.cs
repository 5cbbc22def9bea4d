/*
 * Extends directory assembly loading with disposal and a reset.
 */
using System;
using UiPath.Studio.Analyzer.AssemblyLoading;

namespace UiPath.Studio.Analyzer.Rules.Loading
{
    public interface ILocalAnalyzerDirectoryAssemblyLoader : IDirectoryAssemblyLoader, IDisposable
    {
        void Reset();
    }
}

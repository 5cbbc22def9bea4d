/*
 * Declares the scanning of one assembly against context assemblies, which yields callbacks that
 * each take an analyzer configuration service.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UiPath.Studio.Activities.Api.Analyzer;

namespace UiPath.Studio.Analyzer.AssemblyLoading;

public interface IAnalyzerAssemblyScanner
{
    IReadOnlyCollection<Action<IAnalyzerConfigurationService>> ScanAssembly(Assembly assemblyToScan, IEnumerable<Assembly> contextAssemblies);
}

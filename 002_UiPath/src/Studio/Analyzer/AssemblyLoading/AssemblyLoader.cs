/*
 * Loads assemblies into the process and caches each one by its simple name, so rule and workflow
 * lookups read the same cache. Names are loaded one at a time with Assembly.Load, file paths in
 * parallel with Assembly.LoadFrom. In both cases the first assembly stored under a name wins, and
 * load errors are traced rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Activities.Core.Presentation;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Activities.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Threading;
using UiPath.Studio.DataBaseServer.Shared.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Utilities;
using UiPath.Studio.Workflow.ActivitiesMetadata;

using Dispatcher = System.Windows.Threading.Dispatcher;

namespace UiPath.Studio.Analyzer.AssemblyLoading
{
    internal class AssemblyLoader : IAssemblyLoader
    {
        #region Members

        private const int MaxConcurrency = 4;
        /// <summary>
        /// The key is AssemblyName.Name, which carries no version, so loading Foo 1.0 and then Foo
        /// 2.0 keeps only the 1.0 entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, AssemblyReference> _assemblies = new();
        private readonly IBinAssemblyResolver _binAssemblyResolver;

        #endregion

        #region Constructors

        public AssemblyLoader(IBinAssemblyResolver binAssemblyResolver)
        {
            _binAssemblyResolver = binAssemblyResolver;
        }

        #endregion

        #region Public Interface
        public void EnableBinResolver()
        {
            _binAssemblyResolver.Enable();
        }

        [SuppressMessage("Usage", "CA1725:Parameter names should match base declaration")]
        public virtual IList<AssemblyReference> GetRuleAssemblies() => _assemblies.Values.ToList();

        [SuppressMessage("Usage", "CA1725:Parameter names should match base declaration")]
        public virtual IList<AssemblyReference> GetWorkflowAssemblies() => _assemblies.Values.ToList();

        [SuppressMessage("Usage", "CA1725:Parameter names should match base declaration")]
        public Assembly ResolveAssembly(AssemblyName assemblyName) => Assembly.Load(assemblyName);

        public void LoadAssemblies(IEnumerable<AssemblyName> assemblies)
        {
            // Where is evaluated lazily, item by item, so a name repeated later in the same input
            // is also skipped once its first copy is cached.
            foreach (var assemblyName in assemblies.Where(a => !_assemblies.ContainsKey(a.Name)))
            {
                try
                {
                    _assemblies.TryAdd(assemblyName.Name, new AssemblyReference { Assembly = Assembly.Load(assemblyName), AssemblyName = assemblyName });
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                }
            }
        }

        public void LoadAssemblies(string[] assemblies)
        {
            // Each file is loaded with LoadFrom even when its name is already cached, and TryAdd
            // then keeps only the first entry. A file that is not an assembly throws from
            // GetAssemblyName and is traced.
            Parallel.ForEach(assemblies, @file =>
            {
                try
                {
                    var assemblyName = AssemblyName.GetAssemblyName(@file);
                    _assemblies.TryAdd(assemblyName.Name, new AssemblyReference
                    {
                        Assembly = Assembly.LoadFrom(@file),
                        AssemblyName = assemblyName
                    });
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                }
            });
        }

        public void RegisterDefaultMetadata(string profileKey)
        {
            var dispatcher = DispatcherFactory.Create();
            // Invoke blocks until registration finishes; BeginInvokeShutdown then queues the
            // dispatcher's shutdown at ApplicationIdle without waiting for it.
            dispatcher.Invoke(() =>
            {
                try
                {
                    new DesignerMetadata().Register();
                    DefaultActivitiesMetadata.RegisterDefaultAttributes(profileKey);
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.ToString());
                }
            });
            dispatcher.BeginInvokeShutdown(DispatcherPriority.ApplicationIdle);
        }

        #endregion
    }
}

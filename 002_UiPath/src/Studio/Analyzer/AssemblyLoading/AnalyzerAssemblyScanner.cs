/*
 * Finds the public concrete types in one loaded assembly that register analyzer configuration,
 * designer metadata or the workflow design API, and turns each into a deferred action that takes
 * an IAnalyzerConfigurationService. ScanAssembly walks the exported types and wraps each match in
 * a closure over the constructor-supplied factory. It then appends at most one more action from
 * ScanForOpaqueRegistrationPoint, which reads the assembly's activity metadata instead of its
 * types. Apart from creating metadata registrars, nothing is registered during the scan; the work
 * happens when a caller invokes the returned actions, and failures are traced rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Activities.Presentation.Metadata;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Workflow.Shared.AssemblyHandling;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;
using WorkflowDesignApiFactory = UiPath.Studio.Analyzer.Api.WorkflowDesignApi.Factory;
using System.Runtime;

namespace UiPath.Studio.Analyzer.AssemblyLoading
{
    internal sealed class AnalyzerAssemblyScanner : IAnalyzerAssemblyScanner
    {
        #region Member variables

        /// <summary>
        /// Called like a delegate with the service each action receives, producing the workflow
        /// design API passed to registrars; every action invocation calls it again.
        /// </summary>
        private readonly WorkflowDesignApiFactory _workflowDesignApiFactory;

        #endregion


        #region Properties


        #endregion


        #region Constructors

        public AnalyzerAssemblyScanner(WorkflowDesignApiFactory workflowDesignApiFactory)
        {
            _workflowDesignApiFactory = workflowDesignApiFactory;
        }

        #endregion

        #region Interface methods
        /// <summary>
        /// The branches are checked in a fixed order, so a class implementing both
        /// IRegisterAnalyzerConfiguration and IRegisterMetadata is handled only as a configuration
        /// registrar. The outer catch means a GetExportedTypes failure returns an empty list, and a
        /// later failure returns the actions collected so far.
        /// </summary>
        public IReadOnlyCollection<Action<IAnalyzerConfigurationService>> ScanAssembly(Assembly assemblyToScan, IEnumerable<Assembly> contextAssemblies)
        {
            var foundRegistrationPoints = new List<Action<IAnalyzerConfigurationService>>();
            try
            {
                var registerMetadataType = typeof(IRegisterMetadata);
                var registerConfigurationType = typeof(IRegisterAnalyzerConfiguration);
                var registerApi = typeof(IRegisterWorkflowDesignApi);

                var windowsDesignExportedTypes = assemblyToScan.GetExportedTypes();

                // Find registration points derived from IRegisterMetadata and IRegisterAnalyzerConfiguration interfaces.
                var registrationPoints = windowsDesignExportedTypes.Where(t =>
                    t.IsClass && !t.IsAbstract && (registerMetadataType.IsAssignableFrom(t) || registerConfigurationType.IsAssignableFrom(t) || registerApi.IsAssignableFrom(t)));

                foreach (var potentialInjectionPoint in registrationPoints)
                {
                    if (registerConfigurationType.IsAssignableFrom(potentialInjectionPoint))
                    {
                        // A new instance is created on each invocation, so construction errors are
                        // traced when the action runs, not during the scan.
                        foundRegistrationPoints.Add((svc) =>
                        {
                            try
                            {
                                ((IRegisterAnalyzerConfiguration)Activator.CreateInstance(potentialInjectionPoint)).Initialize(svc);
                            }
                            catch (Exception e)
                            {
                                Trace.TraceError(e.ToString());
                            }
                        });
                    }
                    else if (registerMetadataType.IsAssignableFrom(potentialInjectionPoint))
                    {
                        // Looked up by name because IRegisterMetadata itself only declares
                        // Register; it is null when the type has no public instance Initialize.
                        var initMethod = potentialInjectionPoint.GetMethod("Initialize", BindingFlags.Instance | BindingFlags.Public);
                        IRegisterMetadata registerMetadataObj = null;
                        try
                        {
                            // Unlike the other branches, the instance is built at scan time and
                            // shared by every later run of the action.
                            registerMetadataObj = Activator.CreateInstance(potentialInjectionPoint) as IRegisterMetadata;

                        }
                        catch (Exception e)
                        {
                            Trace.TraceError(e.ToString());
                        }

                        // A throwing constructor or a failed cast drops the type from the result
                        // entirely.
                        if (registerMetadataObj == null)
                        {
                            continue;
                        }

                        foundRegistrationPoints.Add((analyzerConfigurationService) =>
                        {
                            try
                            {
                                var workflowDesignApi = _workflowDesignApiFactory(analyzerConfigurationService);

                                // Initialize receives exactly one argument, the design API, and
                                // only when it declares at least one parameter; Register follows
                                // unless the invoke throws.
                                if (initMethod != null && initMethod.GetParameters().Length >= 1)
                                {
                                    initMethod.Invoke(registerMetadataObj, new object[] { workflowDesignApi });
                                }

                                registerMetadataObj.Register();
                            }
                            catch (Exception e)
                            {
                                Trace.TraceError(e.ToString());
                            }
                        });
                    }
                    else if (registerApi.IsAssignableFrom(potentialInjectionPoint))
                    {
                        foundRegistrationPoints.Add((svc) =>
                        {
                            try
                            {
                                var registerApiObj = Activator.CreateInstance(potentialInjectionPoint) as IRegisterWorkflowDesignApi;
                                var workflowDesignApi = _workflowDesignApiFactory(svc);
                                registerApiObj.Initialize(workflowDesignApi);
                            }
                            catch (Exception e)
                            {
                                Trace.TraceError(e.ToString());
                            }
                        });
                    }
                }

                var opaqueRegistrationAction = ScanForOpaqueRegistrationPoint(assemblyToScan, contextAssemblies);
                if (opaqueRegistrationAction != null)
                {
                    foundRegistrationPoints.Add(opaqueRegistrationAction);
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }

            return foundRegistrationPoints;
        }


        #endregion


        #region Private methods
        /// <summary>
        /// Returns an action only when three gates pass in turn: the assembly is a registration
        /// candidate, its activity metadata JSON parses to a non-null result, and an API
        /// registration exists for it among the context assemblies. Any failed gate returns null,
        /// and an exception here reaches ScanAssembly's outer catch.
        /// </summary>
        private Action<IAnalyzerConfigurationService> ScanForOpaqueRegistrationPoint(Assembly assembly, IEnumerable<Assembly> contextAssemblies)
        {
            if (!ActivityAssemblyUtils.IsRegistrationCandidate(assembly))
            {
                return null;
            }

            var assemblyInformation = ActivitiesMetadataReader.ParseActivityMetadataJson(assembly);
            if (assemblyInformation == null)
            {
                return null;
            }

            var apiRegistration = ActivitiesMetadataApiRegistrationService.GetApiRegistrationIfAvailable(assembly, assemblyInformation, contextAssemblies);
            if (apiRegistration == null)
            {
                return null;
            }

            // The registration object found here is captured and reused, while each invocation
            // builds a new design API from its service.
            return svc =>
            {
                try
                {
                    var workflowDesignApi = _workflowDesignApiFactory(svc);
                    apiRegistration.Initialize(workflowDesignApi);
                }
                catch (Exception e)
                {
                    Trace.TraceError(e.ToString());
                }
            };
        }
        #endregion
    }
}

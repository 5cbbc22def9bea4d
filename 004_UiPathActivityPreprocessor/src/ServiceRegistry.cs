/*
 * Maps the preprocessor's interfaces to concrete types in a caller-supplied service locator, and
 * adds the shared coded-workflow registrations in the same call, so that command-line,
 * code-generation and templated-workflow services can be resolved from it afterwards.
 */
namespace UiPath.ActivityPreprocessor;

using System.IO.Abstractions;

using UiPath.ActivityPreprocessor.Interfaces;
using UiPath.ActivityPreprocessor.WorkflowBuilder;
using UiPath.Studio.CodedWorkflow.Shared;
using UiPath.Studio.CodedWorkflow.Shared.Services.Jit;
using UiPath.Studio.Contracts;
using UiPath.Studio.JitAssemblyCompiler.CodedWorkflow;

using CommandLineInterfaces = UiPath.ActivityPreprocessor.CommandLine.Interfaces;
using CommandLineServices = UiPath.ActivityPreprocessor.CommandLine;

public static class ServiceRegistry
{
    /// <summary>
    /// Call this before resolving any of these interfaces from the locator.
    /// </summary>
    public static void RegisterCommon(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterType<IFileSystem, FileSystem>();

        // The global prefix starts name lookup at the root namespace, so this calls the shared
        // library's registry rather than this same-named class.
        global::UiPath.Studio.CodedWorkflow.Shared.ServiceRegistry.Register(serviceLocator, true);
        serviceLocator.RegisterType<IDesignTimeBuildGenerator, DesignTimeBuildGenerator>();

        serviceLocator.RegisterType<ICodeGenerator, CodeGenerator>();
        serviceLocator.RegisterType<CommandLineInterfaces.IActivityPreprocessor, CommandLineServices.ActivityPreprocessor>();
        serviceLocator.RegisterType<IExecutionTemplateWorkflowGenerator, ExecutionTemplateWorkflowGenerator>();
        serviceLocator.RegisterType<ITemplatedWorkflowBuilder, TemplatedWorkflowBuilder>();
        serviceLocator.RegisterType<UiPath.WorkflowProcessor.Common.Services.Interfaces.ITemplatedWorkflowWriter, UiPath.WorkflowProcessor.Common.Services.TemplatedWorkflowWriter>();
    }
}

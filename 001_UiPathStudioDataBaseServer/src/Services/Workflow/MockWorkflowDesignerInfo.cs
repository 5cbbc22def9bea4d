using System.Reflection;
using UiPath.Activities.Contracts;


namespace UiPath.Studio.DataBaseServer.Services.Workflow;

public sealed class MockWorkflowDesignerInfo : IWorkflowDesignerInfo
{
    /// <summary>
    /// Fixed theme value. The version is that of the assembly containing this class.
    /// </summary>
    public string CurrentTheme { get; } = "Light";
    public System.Version Version { get; } = Assembly.GetExecutingAssembly().GetName().Version;
}

/*
 * Declares how analysis jobs are started at several levels: per-workflow jobs keyed by file
 * tickets, a project job, a project-definition job and light validation jobs. Workflow analysis
 * returns a task that yields a ProjectWorkflowsModel. StartProjectAnalyzeJob takes that same model
 * type as an input, so the project job can be fed from that task's result. Notifications for
 * configuration changes, completed work and cancelled work are declared alongside, together with a
 * job count setter.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared.Args;
using UiPath.Studio.Analyzer.ModelImpl;

namespace UiPath.Studio.Analyzer.Execution
{
    internal interface IJobStarter
    {
        Task<ProjectWorkflowsModel> StartWorkflowAnalyzeJobs(ProjectWorkItem projectWorkItem, Dictionary<string, ITicket> fileTickets, ProjectSummary projectSummary);

        void StartProjectAnalyzeJob(ITicket projectTicket, ProjectWorkItem projectWorkItem, ProjectSummary projectSummary, ProjectWorkflowsModel projectWorkflowsModel);

        void StartProjectDefinitionAnalyzeJob(ITicket projectTicket, ProjectWorkItem projectWorkItem, ProjectSummary projectSummary);

        void StartLightValidationJobs(ProjectWorkItem projectWorkItem, Dictionary<string, ITicket> fileTickets);

        void SetNumberOfJobs(int numberOfJobs);

        CancellationToken CancellationToken { get; }

        void OnConfigurationChanged();

        void OnWorkCompleted();

        void OnWorkCancelled();
    }
}

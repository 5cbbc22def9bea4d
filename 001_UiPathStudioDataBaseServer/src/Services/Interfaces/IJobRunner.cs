/*
 * Starts the three job kinds under the caller's job context: init with server init arguments, and
 * parse or query with parse arguments.
 */
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

public interface IJobRunner
{
    void StartInitJob(DataBaseServerInitArgs args, IJobContext context);

    void StartParseJob(DataBaseParseArgs parseArgs, IJobContext context);

    void StartQueryJob(DataBaseParseArgs queryArgs, IJobContext context);
}

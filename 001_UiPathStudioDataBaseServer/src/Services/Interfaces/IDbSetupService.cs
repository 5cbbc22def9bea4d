/*
 * Prepares the database server from the init arguments it is given.
 */
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Services.Interfaces;

public interface IDbSetupService
{
    void Setup(DataBaseServerInitArgs initArgs);
}

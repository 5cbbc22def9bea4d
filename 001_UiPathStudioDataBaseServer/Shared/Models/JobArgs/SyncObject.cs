/*
 * Wraps the activity reference of one sync object.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class SyncObject
{
    public ActivityReference Activity { get; set; }
}

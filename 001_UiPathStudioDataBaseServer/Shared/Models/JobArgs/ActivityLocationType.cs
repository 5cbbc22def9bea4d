/*
 * The kind of member an ActivityLocationReference points at.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public enum ActivityLocationType
{
    Argument,
    Variable,
    Property,
}

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

/// <summary>Where a variable or argument is declared.</summary>
public abstract class LocationReference
{
}

using UiPath.Studio.DataBaseServer.Models.Jobs;

namespace UiPath.Studio.DataBaseServer.DataAccess.Models;

/// <summary>
/// Represents a <see cref="FileHashResult"/> that was serialized into the database.
/// </summary>
public class FileHashDbRecord : FileHashResult
{
}

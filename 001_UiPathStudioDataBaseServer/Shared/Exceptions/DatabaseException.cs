namespace UiPath.Studio.DataBaseServer.Shared.Exceptions;

/// <summary>A database failure the client can tell apart by its <see cref="Result"/>.</summary>
public class DatabaseException : Exception
{
    public enum Result
    {
        ConnectionFailure,
        OutOfDiskSpace,
        DocumentExceededLimit,
    }

    public DatabaseException(string message, Result result)
        : this(message, result, null)
    {
    }

    public DatabaseException(string message, Result result, Exception innerException)
        : base(message, innerException)
    {
        ErrorResult = result;
    }

    public Result ErrorResult { get; }
}

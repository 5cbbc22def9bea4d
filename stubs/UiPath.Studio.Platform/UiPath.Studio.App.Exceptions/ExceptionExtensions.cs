// Stand-in for the platform's exception helpers (UiPath.Studio.App.Exceptions).
namespace UiPath.Studio.App.Exceptions;

public static class ExceptionExtensions
{
    private const int DiskFullWindows = unchecked((int)0x80070070);
    private const int HandleDiskFullWindows = unchecked((int)0x80070027);
    private const int DiskFullUnix = 28; // ENOSPC

    /// <summary>The single inner exception of an aggregate, or the exception itself.</summary>
    public static Exception UnwrapAggregate(this Exception exception)
    {
        while (exception is AggregateException { InnerExceptions.Count: 1 } aggregate)
            exception = aggregate.InnerExceptions[0];
        return exception;
    }

    public static bool IsDiskFullException(this IOException exception)
        => exception.HResult is DiskFullWindows or HandleDiskFullWindows or DiskFullUnix;
}

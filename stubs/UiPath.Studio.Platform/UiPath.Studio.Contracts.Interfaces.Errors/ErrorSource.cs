// Stand-in for the platform's error contracts (UiPath.Studio.Contracts.*): one validation or analysis error of a
// file, and where in the file it is.
using System.Diagnostics;
using UiPath.Shared.Workflow;
using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.Contracts.Interfaces
{
    public interface IErrorDetails
    {
        CompositeActivityId ActivityId { get; }
    }
}

namespace UiPath.Studio.Contracts.Interfaces.Errors
{
    public enum ErrorOrigin
    {
        Unknown,
        Validation
    }

    /// <summary>An error of an activity of a file.</summary>
    public sealed class GenericErrorDetails : IErrorDetails
    {
        public GenericErrorDetails(CompositeActivityId activityId, string filePath)
        {
            ActivityId = activityId;
            FilePath = filePath;
        }

        public CompositeActivityId ActivityId { get; }
        public string FilePath { get; }
    }
}

namespace UiPath.Studio.Contracts
{
    public sealed class ErrorSource
    {
        public ErrorSource(string description) => Description = description;

        public string Code { get; set; }
        public string Description { get; set; }
        public string File { get; set; }
        public string RuleName { get; set; }
        public TraceLevel Severity { get; set; } = TraceLevel.Error;
        public IErrorDetails ErrorDetails { get; set; }
        public Interfaces.Errors.ErrorOrigin ErrorOrigin { get; set; }
    }
}

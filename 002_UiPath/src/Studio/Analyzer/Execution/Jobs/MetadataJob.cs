/*
 * Runs one metadata inspection on one inspection object as a cancellable job and reports the
 * metadata messages it produces as a non-error result.
 */
using System;
using System.Diagnostics;
using System.Linq;
using UiPath.Shared;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Analyzer.Execution.Jobs
{
    internal sealed class MetadataJob<T> : JobBase
        where T : IInspectionObject
    {
        public MetadataJob(ITicket jobTicket)
            : base(jobTicket)
        {
        }

        public string FileName { get; set; }

        public Metadata<T> Metadata { get; set; }

        public T InspectionObject { get; set; }

        /// <summary>
        /// Cancellation is checked only before the inspection starts. Inspect receives both the
        /// object and the Metadata itself. The messages are cast to InspectionMessage, so an
        /// element of another type throws. Any exception is traced and becomes a warning result,
        /// and success always reports HasErrors false at Verbose level.
        /// </summary>
        protected override ExecutionResult ExecuteInternal()
        {
            if (IsCancellationRequested())
            {
                return ExecutionResult.Cancelled();
            }

            try
            {
                var messages = Metadata.Inspect(InspectionObject, Metadata).MetadataMessages.Cast<InspectionMessage>().ToList();
                return new ExecutionResult
                        {
                            HasErrors = false,
                            InspectionMessages = messages,
                            ErrorLevel = TraceLevel.Verbose,
                            AffectedJob = this
                        };
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ex.CreateTraceMessage());
                return ExecutionResult.Warning(this, ex);
            }
        }
    }
}

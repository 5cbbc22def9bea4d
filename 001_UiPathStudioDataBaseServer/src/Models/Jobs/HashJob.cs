/*
 * Reports a file to the caller as a partial result: Execute first honours cancellation, then
 * passes the callback a HashJobResult holding the file name given at construction.
 */
using System;
using UiPath.Shared;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;

namespace UiPath.Studio.DataBaseServer.Models.Jobs
{
    public sealed class HashJob : JobBase, IHashJob
    {
        private readonly string _file;

        public HashJob(string file, IJobContext context) : base(context)
        {
            _file = file;
        }

        public void Execute(IJobExecuteArgs<HashJobResult> args)
        {
            args.CancellationToken.ThrowIfCancellationRequested();
			try
			{
				args.OnPartialResultAvailable?.Invoke(new HashJobResult() { FileName = _file });
			}
			catch (Exception ex)
			{
				ex.Trace(nameof(HashJob));
				// If the callback throws, the error is traced and the callback is called once more
				// with FileName set to "Exception".
				args.OnPartialResultAvailable.Invoke(new HashJobResult() { FileName = "Exception" });
			}
		}

		public delegate IHashJob Factory(string file, IJobContext context);
	}
}

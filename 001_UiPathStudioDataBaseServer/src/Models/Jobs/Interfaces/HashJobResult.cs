/*
 * Carries the file name that HashJob reports through its partial-result callback.
 */
namespace UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces
{
	public sealed class HashJobResult
	{
		public string FileName { get; set; }
	}
}

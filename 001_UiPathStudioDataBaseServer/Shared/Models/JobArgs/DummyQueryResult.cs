/*
 * A query result carrying a single text field.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class DummyQueryResult
{
    public string Text { get; set; }
}

/*
 * Adds no members to SearchMatch; only its type sets it apart.
 */
namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

public sealed class NamespaceImportMatch : SearchMatch
{
}

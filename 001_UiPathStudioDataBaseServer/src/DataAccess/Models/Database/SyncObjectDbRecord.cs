/*
 * Exposes the sync-object query result shape as a database record type.
 */
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.DataAccess.Models.Database;

public sealed class SyncObjectDbRecord : QuerySyncObjectsResult;

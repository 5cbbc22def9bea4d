/*
 * Finds stored activity references by activity type id or class name. The database filter keeps
 * any record that has a reference matching either value. IsReferenceMatch then applies the
 * stricter in-memory rule: type id alone when it is set, otherwise class name. When both values
 * are empty, every record and reference is returned unfiltered.
 */
using UiPath.Shared;
using UiPath.Studio.DataBaseServer.DataAccess.Interfaces;
using UiPath.Studio.DataBaseServer.DataAccess.Models.Database;
using UiPath.Studio.DataBaseServer.Models.Jobs.Interfaces;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Models.Jobs;

public sealed class QueryActivityReferencesJob : QueryReferenceJobBase<QueryActivityReferencesArgs,
    QueryActivityReferencesResult, ActivityReferenceDbRecord>, IDbQueryJob<QueryActivityReferencesResult>
{
    public delegate IDbQueryJob<QueryActivityReferencesResult> Factory(IJobContext context,
        QueryActivityReferencesArgs queryArgs);

    private string _activityTypeId;
    private string _className;

    public QueryActivityReferencesJob(IJobContext context, QueryActivityReferencesArgs queryArgs,
        IDbService database, IDbPathService dbPathService) : base(context, queryArgs, database, dbPathService)
    {
    }

    /// <summary>
    /// The filter and match methods read these fields, so they are copied from QueryArgs before
    /// base.Execute runs.
    /// </summary>
    public override void Execute(IJobExecuteArgs<QueryActivityReferencesResult> args)
    {
        _className = QueryArgs.ReferencedClassName;
        _activityTypeId = QueryArgs.ActivityTypeId;
        base.Execute(args);
    }

    protected override QueryActivityReferencesResult CreateResult(ActivityReferenceDbRecord record)
    {
        var result = record.References
            .Where(IsReferenceMatch)
            .ToList();
        return new QueryActivityReferencesResult {
            References = result,
            InvokerFileName = record.InvokerFileName
        };
    }

    /// <summary>
    /// The query filter is deliberately broad. For example, with type id "A" and class "C", a
    /// record whose only reference has class "C" and type "B" passes here. FilterResult then drops
    /// it, because a set type id takes precedence.
    /// </summary>
    protected override void AddQueryFilter(CustomFindArgs<ActivityReferenceDbRecord> args)
    {
        base.AddQueryFilter(args);

        if (ShouldReturnEverything()) return;

        args.AddFilter(q => q.Where(v => v.References.Select(r => r.ClassName).Any(className => className == _className)
                                         || v.References.Select(r => r.ActivityTypeId)
                                             .Any(typeid => typeid == _activityTypeId)));
    }

    /// <summary>
    /// Records with no matching reference are excluded. For the ones kept, CreateResult keeps only
    /// the references that match.
    /// </summary>
    protected override bool FilterResult(ActivityReferenceDbRecord record)
    {
        return record.References.Exists(IsReferenceMatch);
    }

    private bool IsReferenceMatch(ActivityReference reference)
    {
        if (ShouldReturnEverything())
            return true;

        // A non-empty type id decides the match by itself, and the class name is ignored.
        if (!string.IsNullOrEmpty(_activityTypeId))
            return reference.ActivityTypeId == _activityTypeId;

        return _className.IsNullOrEmpty() || reference.ClassName == _className;
    }

    private bool ShouldReturnEverything()
    {
        return string.IsNullOrEmpty(_activityTypeId) && string.IsNullOrEmpty(_className);
    }
}

/*
 * Collects activity metadata from assembly descriptions into one lookup keyed by full type name.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.DataBaseServer.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.DataBaseServer.Services;

internal sealed class ActivityMetadataRepository : IActivityMetadataRepository
{
    private Dictionary<string, ActivityInformation> _activityMetadatas = new();

    public void Add(ActivitiesAssemblyInformation activityInformation)
    {
        if (activityInformation is not null)
        {
            // Within one assembly the first activity with a given name wins; across calls, a later
            // Add overwrites earlier entries, so A followed by A' from a second assembly keeps A'.
            // Null input is ignored.
            activityInformation.Activities.GroupBy(a => a.FullName).Select(g => g.First()).ToDictionary(a => a.FullName)
                .ToList().ForEach(x => _activityMetadatas[x.Key] = x.Value);
        }
    }

    public bool TryGet(string typeFullName, out ActivityInformation? activityInformation)
    {
        return _activityMetadatas.TryGetValue(typeFullName, out activityInformation);
    }
}

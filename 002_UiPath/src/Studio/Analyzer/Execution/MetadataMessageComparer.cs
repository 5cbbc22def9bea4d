/*
 * Defines which metadata messages count as equal for MetadataCache. UseApplication messages match
 * on executable path, application type, URL and version, but not Arguments. Other messages fall
 * back to their own Equals and GetHashCode.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Activities.Api.Analyzer.Rules;

namespace UiPath.Studio.Analyzer.Execution;

internal class MetadataMessageComparer : IEqualityComparer<MetadataMessage>
{
    public static MetadataMessageComparer Instance { get; } = new();

    public bool Equals(MetadataMessage? x, MetadataMessage? y)
    {
        if (x is UseApplicationMessage use && y is UseApplicationMessage use2)
        {
            return use.ExecutablePath == use2.ExecutablePath &&
                   use.ApplicationType == use2.ApplicationType &&
                   use.Url == use2.Url &&
                   use.Version == use2.Version;
        }

        return x!.Equals(y);
    }

    public int GetHashCode(MetadataMessage obj)
    {
        if (obj is UseApplicationMessage use)
        {
            // The hash is built from the same four fields Equals compares, so equal messages land
            // in the same bucket.
            return Tuple.Create(use.ExecutablePath, use.Url, use.ApplicationType, use.Version).GetHashCode();
        }

        return obj.GetHashCode();
    }
}

/*
 * Removes repeated metadata inspections of the cached types, currently only UseApplication, across
 * execution results. ProcessResult first normalizes each such message in place. It then tries to
 * add the message to a concurrent set keyed by MetadataMessageComparer. When an equal message is
 * already present, the new one is removed from the result's InspectionMessages. Only the first
 * occurrence survives until Clear empties the set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Analyzer.Execution.Jobs;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Analyzer.Rules;
using UiPath.Studio.Contracts;
using UiPath.Workflow.Analyzer.Execution.Interfaces;

namespace UiPath.Studio.Analyzer.Execution;

internal sealed class MetadataCache : IMetadataCache
{
    private static readonly ImmutableHashSet<MetadataType> CachedTypes = ImmutableHashSet.Create(MetadataType.UseApplication);

    /// <summary>
    /// Used as a set. The stored string values are unused placeholders, and the comparer decides
    /// what counts as a duplicate.
    /// </summary>
    private readonly ConcurrentDictionary<MetadataMessage, string> _cache = new(MetadataMessageComparer.Instance);

    public void ProcessResult(ExecutionResult executionResult)
    {
        // Copy to list to avoid collection modified error
        foreach (var message in executionResult.InspectionMessages.OfType<MetadataMessage>().Where(m => CachedTypes.Contains(m.MetadataType)).ToList())
        {
            // Normalizing before TryAdd means the stored message and the equality check both see
            // the reduced values.
            FormatMessage(message);
            if (!this._cache.TryAdd(message, string.Empty))
            {
                executionResult.InspectionMessages.Remove(message);
            }
        }
    }

    public void Clear() => this._cache.Clear();

    /// <summary>
    /// Reduces literal values to a comparable form. ExecutablePath becomes just the file name after
    /// quotes are stripped, so "C:\Apps\tool.exe" becomes tool.exe. Url keeps only scheme, host and
    /// port, and Arguments only lose their quotes. Expressions and empty values are left alone.
    /// </summary>
    private static void FormatMessage(MetadataMessage message)
    {
        if (message is not UseApplicationMessage app)
        {
            return;
        }

        if (HasLiteralValue(app.ExecutablePath))
        {
            var path = TrimQuotes(app.ExecutablePath!.Value!);
            app.ExecutablePath.Value = Path.GetFileName(path);
        }

        if (HasLiteralValue(app.Url))
        {
            // A string that isn't an absolute URI makes the Uri constructor throw. The empty catch
            // then leaves Url at its original, still-quoted value.
            try
            {
                var uri = new Uri(TrimQuotes(app.Url!.Value!));
                var scheme = uri.GetLeftPart(UriPartial.Authority);
                if (!string.IsNullOrEmpty(scheme))
                {
                    app.Url.Value = scheme;
                }
            }
            catch
            {
            }
        }

        if (HasLiteralValue(app.Arguments))
        {
            app.Arguments.Value = TrimQuotes(app.Arguments!.Value!);
        }
    }

    private static bool HasLiteralValue(UseAplicationResource? resource) => resource != null && !string.IsNullOrEmpty(resource.Value) && !resource.IsExpression;

    /// <summary>
    /// Trim strips every leading and trailing double quote, not just one matching pair.
    /// </summary>
    private static string TrimQuotes(string literalExpression) => literalExpression.Trim('"');
}

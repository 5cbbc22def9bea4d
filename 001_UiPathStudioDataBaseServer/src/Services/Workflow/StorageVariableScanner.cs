/*
 * Finds workflow variables whose type is storage-backed and records a StorageReference for each
 * one in the walk result. For every variable on a variable-container element, Scan resolves the
 * type to a bucket through a per-instance cache. A miss in the cache tries the known-type list by
 * type-name substring, then the StorageBackedVariable attribute found by reflection. The storage
 * ID is then parsed out of the variable's default value. A variable is reported only when both a
 * bucket and a non-blank ID are found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UiPath.Shared;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;


namespace UiPath.Studio.DataBaseServer.Services.Workflow;

internal sealed class StorageVariableScanner
{
    /// <summary>
    /// Keyed by the full assembly-qualified type string and compared case-insensitively. Null
    /// results are stored too, so a type that is not storage-backed is not looked up again by
    /// reflection.
    /// </summary>
    private readonly Dictionary<string, StorageTypeInfo> _typeCache = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Known storage-backed variable types. Can be extended with more types or replaced
    /// with reflection-based detection for [StorageBackedVariable] decorated types.
    /// </summary>
    private static readonly List<StorageTypeInfo> KnownStorageTypes =
    [
        new StorageTypeInfo("ScreenPlayImage", "ScreenPlay"),
    ];

    internal void Scan(IWorkflowElement workflowElement, WorkflowModelWalker.WalkContext context)
    {
        if (workflowElement is not IVariableContainer container)
            return;

        foreach (var variable in container.Variables)
        {
            // Failures are traced per variable, so one bad variable does not stop the scan of the
            // rest of the container.
            try
            {
                if (TryGetStorageInfo(variable, out var storageId, out var bucketName))
                {
                    var reference = CreateStorageReference(variable, storageId, bucketName, container, context);
                    context.Result.StorageReferences.Add(reference);
                }
            }
            catch (Exception e)
            {
                e.Trace(nameof(StorageVariableScanner));
            }
        }
    }

    private bool TryGetStorageInfo(IVariableModel variable, out string storageId, out string bucketName)
    {
        storageId = null;
        bucketName = null;

        if (string.IsNullOrEmpty(variable.Type)) return false;

        var storageTypeInfo = GetStorageTypeInfo(variable.Type);
        if (storageTypeInfo is null) return false;

        // The bucket is assigned before the ID is parsed, so on a false return bucketName can be
        // non-null. Callers must rely only on the return value.
        bucketName = storageTypeInfo.BucketName;
        storageId = ExtractStorageId(variable.DefaultValue);

        return !string.IsNullOrWhiteSpace(storageId);
    }

    private StorageTypeInfo GetStorageTypeInfo(string assemblyQualifiedType)
    {
        // A cached null also returns here, which ends the lookup for types already known not to be
        // storage-backed.
        if (_typeCache.TryGetValue(assemblyQualifiedType, out var cached))
            return cached;

        StorageTypeInfo result = null;

        // First try known types by name comparison
        var typeNameOnly = GetTypeNameWithoutAssembly(assemblyQualifiedType);
        foreach (var knownType in KnownStorageTypes)
        {
            // The check is a case-insensitive substring match on the name without its assembly
            // part, and the first list entry that matches wins. Example: "X.Y.ScreenPlayImage,
            // X.Y" becomes "X.Y.ScreenPlayImage", which contains "ScreenPlayImage", so the bucket
            // is "ScreenPlay".
            if (typeNameOnly.Contains(knownType.TypeNamePattern, StringComparison.OrdinalIgnoreCase))
            {
                result = knownType;
                break;
            }
        }

        // If not known, try to detect via [StorageBackedVariable] attribute
        if (result is null)
        {
            result = TryDetectStorageTypeViaReflection(assemblyQualifiedType);
        }

        _typeCache[assemblyQualifiedType] = result;
        return result;
    }

    /// <summary>
    /// Attempts to detect storage type info using the [StorageBackedVariable] attribute
    /// on unknown assembly types. Uses the converter to get the bucket name.
    /// </summary>
    private StorageTypeInfo TryDetectStorageTypeViaReflection(string assemblyQualifiedType)
    {
        try
        {
            // Returns null rather than throwing when the type cannot be resolved from the loaded
            // assemblies.
            var type = Type.GetType(assemblyQualifiedType, throwOnError: false);
            if (type is null) return null;

            // Find [StorageBackedVariable(ConverterType = typeof(XxxConverter))] attribute
            foreach (var attr in type.GetCustomAttributes(inherit: true))
            {
                var attrType = attr.GetType();
                // The attribute is matched by its simple class name and not by type identity, so a
                // class with that name in any namespace counts.
                if (attrType.Name != "StorageBackedVariableAttribute") continue;

                var converterProp = attrType.GetProperty("ConverterType");
                if (converterProp is null) continue;

                var converterType = converterProp.GetValue(attr) as Type;
                if (converterType is null) continue;

                // Try to instantiate and call GetStorageInfo with a dummy path to extract the bucket name
                var bucketName = TryGetBucketFromConverter(converterType);
                if (bucketName is not null)
                {
                    // The first attribute that yields a bucket wins. Its pattern is the full type
                    // name without the assembly part.
                    return new StorageTypeInfo(GetTypeNameWithoutAssembly(assemblyQualifiedType), bucketName);
                }
            }
        }
        catch
        {
            // Reflection detection is best-effort; fall through to null
        }

        return null;
    }

    private string TryGetBucketFromConverter(Type converterType)
    {
        try
        {
            // This needs a public parameterless constructor. Any failure here, including an
            // overloaded GetStorageInfo that makes GetMethod ambiguous, lands in the catch and
            // gives null.
            var instance = Activator.CreateInstance(converterType);
            if (instance is null) return null;

            // Call GetStorageInfo("test.png") to extract the bucket name
            var getStorageInfoMethod = converterType.GetMethod("GetStorageInfo");
            if (getStorageInfoMethod is null) return null;

            // The sample file name only drives the converter to report its bucket. The returned
            // object is read by reflection for a property named BucketName, and its value is
            // converted with ToString.
            var result = getStorageInfoMethod.Invoke(instance, ["test.png"]);
            if (result is null) return null;

            // The result is a StorageFileInfo — access its BucketName property
            var bucketProp = result.GetType().GetProperty("BucketName");
            return bucketProp?.GetValue(result)?.ToString();
        }
        catch
        {
            return null;
        }
    }

    private static string ExtractStorageId(string defaultValue)
    {
        if (string.IsNullOrWhiteSpace(defaultValue))
            return null;

        // Each pattern below is tried in order. Example: "\"logo.png\"" yields logo.png.
        // "Assets/logo.png" fails the quote test, and the regex then matches the trailing
        // "logo.png" because '/' is outside the character class. "abc-123" is returned whole by
        // the last test. Text with spaces or parentheses and no trailing image or text file name
        // gives null.
        var cleaned = defaultValue.Trim();

        // Strip VB.NET double-quote string literal syntax: "file.png" → file.png
        if (cleaned.StartsWith("\"") && cleaned.EndsWith("\"") && cleaned.Length > 2)
            return cleaned[1..^1];

        // " = File.ReadBytes(""file.png"")" → "file.png" (old code pattern where VB-escaped quotes remained)
        var readBytesMatch = Regex.Match(cleaned,
            @"[\w\-\.]+\.(png|jpg|jpeg|gif|bmp|txt)$",
            RegexOptions.IgnoreCase);
        if (readBytesMatch.Success)
            return readBytesMatch.Value;

        // Plain storage ID that's all word characters, hyphens, and dots
        if (Regex.IsMatch(cleaned, @"^[\w\-\.]+$"))
            return cleaned;

        return null;
    }

    private static string GetTypeNameWithoutAssembly(string assemblyQualifiedType)
    {
        if (string.IsNullOrEmpty(assemblyQualifiedType)) return string.Empty;
        // Example: "A.B, Asm, Version=1.0" gives "A.B". A string with no comma, or one that starts
        // with a comma, is returned unchanged.
        var commaIndex = assemblyQualifiedType.IndexOf(',');
        return commaIndex > 0 ? assemblyQualifiedType[..commaIndex] : assemblyQualifiedType;
    }

    private static StorageReference CreateStorageReference(
        IVariableModel variable,
        string storageId,
        string bucketName,
        IVariableContainer activity,
        WorkflowModelWalker.WalkContext context)
    {
        return new StorageReference
        {
            StorageId = storageId,
            BucketName = bucketName,
            VariableName = variable.DisplayName,
            VariableType = variable.Type,
            ActivityId = WorkflowModelWalker.GetNearestId(activity)?.ToString(),
            ActivityDisplayName = activity.DisplayName,
        };
    }

    /// <summary>
    /// The pattern is used as a substring for the known types. For types found by reflection it
    /// holds the full type name and serves only as data.
    /// </summary>
    private sealed class StorageTypeInfo
    {
        public string TypeNamePattern { get; }
        public string BucketName { get; }

        public StorageTypeInfo(string typeNamePattern, string bucketName)
        {
            TypeNamePattern = typeNamePattern;
            BucketName = bucketName;
        }
    }
}

/*
 * Splits a list of references into records that fit LiteDB's document size. CreateSizeAwareChunks
 * serialises the full record once, and if it is within the soft limit it returns it as chunk 0.
 * Otherwise it measures the record without references and each reference on its own. It then packs
 * consecutive references greedily into chunks, rebuilding each chunk through createRecord. Each
 * chunk is checked against the hard limit, shortening expression clips and then usages when
 * needed. CreateChunk instead groups references by a fixed count, and both methods name chunks
 * through GetChunkId.
 */
using System.Diagnostics;
using LiteDB;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;

namespace UiPath.Studio.DataBaseServer.Services;

internal static class DatabaseRecordChunkUtils
{
    /// <summary>
    /// This soft target for greedy packing sits below HardLimitBytes, which leaves room for
    /// estimation error.
    /// </summary>
    private const int MaxDocumentSizeBytes = 12 * 1024 * 1024;
    /// <summary>
    /// Checked against the real serialised size of each rebuilt chunk. Exceeding it triggers
    /// truncation, and an exception if truncation is not enough.
    /// </summary>
    private const int HardLimitBytes = 16683050;
    private const int MaxExpressionClipLength = 200;
    private const string TruncationSuffix = "...";
    /// <summary>
    /// Added once per chunk as an allowance for the References array container.
    /// </summary>
    private const int BsonArrayFramingOverhead = 16;
    
    #region Record size handling

    public static IReadOnlyCollection<TRecord> CreateSizeAwareChunks<TRecord, TItem>(
        string fileName,
        List<TItem> references,
        Func<IEnumerable<TItem>, TRecord> createRecord)
        where TRecord : IHasChunkId
    {
        // For null or empty input, createRecord is never called.
        if (references is null || references.Count == 0)
        {
            return Array.Empty<TRecord>();
        }

        // The record must serialise a "References" array whose items line up one-to-one with
        // references, because index i is used for both below.
        var record = createRecord(references);
        var bsonMapper = BsonMapper.Global;
        var doc = bsonMapper.ToDocument(record);
        var fullBlobSize = GetBsonSize(doc);

        if (fullBlobSize <= MaxDocumentSizeBytes)
        {
            record.ChunkId = GetChunkId(fileName, 0);
            return new[] { record };
        }

        var bsonArray = doc["References"].AsArray;

        // We calculate the size of the record without the references that will be split into chunks
        var metadataDoc = new BsonDocument(doc)
        {
            ["References"] = new BsonArray(),
        };
        var metadataSize = GetBsonSize(metadataDoc);

        // BSON stores integer keys ("0","1",...) as strings to describe arrays.
        // Cache per-item sizes so greedy packing avoids re-serializing the same
        // BsonDocument multiple times when figuring out chunk boundaries.
        var itemSizes = new int[references.Count];
        for (var i = 0; i < references.Count; i++)
        {
            // This gives an estimate: it includes the wrapper document's own framing and the key
            // "v", whereas inside the array the key is the index string.
            var singleDoc = new BsonDocument { ["v"] = bsonArray[i] };
            itemSizes[i] = GetBsonSize(singleDoc);
        }

        var chunks = new List<TRecord>();
        var itemIndex = 0;
        while (itemIndex < references.Count)
        {
            // Start with 16 bytes for the BSON container, plus the fixed cost of the record without references
            var currentSize = metadataSize + BsonArrayFramingOverhead;
            // chunkEnd is exclusive, so a chunk covers [itemIndex, chunkEnd).
            var chunkEnd = itemIndex;
            while (chunkEnd < references.Count)
            {
                // Example with metadata 1,000 bytes, plus 16, and items of 6 MiB, 6 MiB and 1 KiB.
                // The first item is always taken, giving 6,292,472. The second would reach
                // 12,583,928, which is above 12,582,912, so chunk 0 holds one item. Chunk 1 then
                // takes the other two at 6,293,496. Always taking the first item guarantees
                // progress even when that item alone is over the limit.
                var nextSize = currentSize + itemSizes[chunkEnd];

                // If adding the current item doesn't exceed the limit OR this is a single item that is bigger than the limit
                // then continue adding to the current chunk.
                if (nextSize <= MaxDocumentSizeBytes || chunkEnd == itemIndex)
                {
                    currentSize = nextSize;
                    chunkEnd++;
                    continue;
                }

                // Adding current item would go over the limit, so we close the current chunk here
                break;
            }

            var chunkRefs = references.GetRange(itemIndex, chunkEnd - itemIndex);
            var chunkRecord = createRecord(chunkRefs);
            // Chunk indexes run consecutively from 0 in packing order.
            chunkRecord.ChunkId = GetChunkId(fileName, chunks.Count);

            // The real size is measured again, because the packing used per-item estimates.
            var chunkDocCheck = bsonMapper.ToDocument(chunkRecord);
            var chunkDocSizeCheck = GetBsonSize(chunkDocCheck);

            if (chunkDocSizeCheck > HardLimitBytes)
            {
                TruncateLargeStrings(chunkDocCheck, HardLimitBytes);
                // The truncated document is mapped back, so the returned record carries the
                // shortened data, and its size is measured again from that record.
                chunkRecord = bsonMapper.ToObject<TRecord>(chunkDocCheck);
                chunkDocSizeCheck = GetBsonSize(bsonMapper.ToDocument(chunkRecord));

                Trace.TraceInformation(
                    $"Truncated large strings in chunk '{chunkRecord.ChunkId}', size after truncation: {chunkDocSizeCheck:N0} bytes.");

                if (chunkDocSizeCheck > HardLimitBytes)
                {
                    // Thrown only when the record is still too large after clips are shortened and
                    // usages are emptied.
                    throw new LiteException(
                        0,
                        $"Document size ({chunkDocSizeCheck:N0} bytes) for '{chunkRecord.ChunkId}' still exceeds the {HardLimitBytes:N0} byte LiteDB limit after ExpressionClip truncation. " +
                        $"Consider breaking the workflow into smaller parts.");
                }
            }

            chunks.Add(chunkRecord);
            itemIndex = chunkEnd;
        }

        Trace.TraceInformation(
            $"Split record for '{fileName}' ({fullBlobSize:N0} bytes, {references.Count} refs) into {chunks.Count} chunks.");
        return chunks;
    }

    public static IReadOnlyCollection<TRecord> CreateChunk<TRecord, TItem>(
        string fileName,
        List<TItem> references,
        int batchSize,
        Func<IEnumerable<TItem>, TRecord> createRecord)
        where TRecord : IHasChunkId
    {
        // Groups by index / batchSize. For example, 250 references with batchSize 100 give chunks
        // 0, 1 and 2 holding 100, 100 and 50. No size check is done here, and a batchSize of zero
        // throws DivideByZeroException when the list is built.
        return references
            .Select((x, i) => new
            {
                Index = i, Value = x
            })
            .GroupBy(x => x.Index / batchSize)
            .Select(g =>
            {
                var record = createRecord(g.Select(p => p.Value));
                record.ChunkId = GetChunkId(fileName, g.Key);
                return record;
            })
            .ToList();
    }

    #endregion

    /// <summary>
    /// For example, ("Main.xaml", 2) gives "Main.xaml:2".
    /// </summary>
    public static string GetChunkId(string rootId, int chunkIndex) => $"{rootId}:{chunkIndex}";

    private static int GetBsonSize(BsonDocument doc)
    {
        // Measures the full serialised length, including the document's own length prefix and
        // terminator.
        var bytes = BsonSerializer.Serialize(doc);
        return bytes.Length;
    }

    private static void TruncateLargeStrings(BsonDocument doc, int targetSize)
    {
        // Progressive approach: try truncating expression clips in usages first
        if (!doc.ContainsKey("References") || !doc["References"].IsArray)
        {
            return;
        }

        // Edits the document in place in two stages, and stops after the first if that brings it
        // within targetSize.
        var refDocs = doc["References"].AsArray;
        foreach (var refItem in refDocs)
        {
            if (!refItem.IsDocument)
            {
                continue;
            }

            var refDoc = refItem.AsDocument;
            if (!refDoc.ContainsKey("Usages") || !refDoc["Usages"].IsArray)
            {
                continue;
            }

            var usages = refDoc["Usages"].AsArray;
            foreach (var usageItem in usages)
            {
                if (!usageItem.IsDocument)
                {
                    continue;
                }

                var usageDoc = usageItem.AsDocument;
                if (!usageDoc.ContainsKey("ExpressionClip") || !usageDoc["ExpressionClip"].IsString)
                {
                    continue;
                }

                var text = usageDoc["ExpressionClip"].AsString;
                // Clips longer than 200 characters are cut to 197 characters plus the suffix, so
                // they end at exactly 200.
                if (text.Length <= MaxExpressionClipLength)
                {
                    continue;
                }

                usageDoc["ExpressionClip"] = text.Substring(0, MaxExpressionClipLength - TruncationSuffix.Length) + TruncationSuffix;
            }
        }

        var newSize = GetBsonSize(doc);
        if (newSize <= targetSize)
        {
            return;
        }

        Trace.TraceWarning("Still over LiteDB limit after ExpressionClip truncation, removing Usages.");
        // The second stage empties Usages on every reference document, even those that had none.
        // The caller re-checks whether the result fits.
        foreach (var refItem in refDocs)
        {
            if (refItem.IsDocument)
            {
                refItem.AsDocument["Usages"] = new BsonArray();
            }
        }
    }
}

using System.Collections.Generic;

/// <summary>
/// The chunks of one image, looked up by type and, for text and palette-name chunks, by key.
/// </summary>
internal class PngChunkList
{
    /// <summary>
    /// The header of the image the chunks belong to.
    /// </summary>
    public readonly PngImageInfo Name;

    protected readonly List<Record> records = new List<Record>();

    public PngChunkList(PngImageInfo options)
    {
        Name = options;
    }

    protected virtual IEnumerable<Record> GetAll()
    {
        return records;
    }

    /// <summary>
    /// The first chunk of type id, or null. With noGet set, more than one such chunk throws.
    /// </summary>
    public Record Execute(string id, bool noGet = false)
    {
        List<Record> found = ExecuteAll(id, null);
        if (found.Count > 1 && noGet)
        {
            throw new ChannelException("More than one chunk of type " + id);
        }
        return found.Count == 0 ? null : found[0];
    }

    /// <summary>
    /// The chunks of type id; with a key, only text chunks of that keyword and palettes of that
    /// name.
    /// </summary>
    public List<Record> ExecuteAll(string id, string innerId)
    {
        IRenderFilter filter = innerId == null ? (IRenderFilter)new NameMatcher(id) : new TypedNameMatcher(id, innerId);
        List<Record> found = new List<Record>();
        foreach (Record record in GetAll())
        {
            if (filter.Accepts(record))
            {
                found.Add(record);
            }
        }
        return found;
    }
}

/// <summary>
/// The chunk list of an image being written: chunks are queued here and leave the queue when the
/// writer writes them.
/// </summary>
internal sealed class PngChunkQueue : PngChunkList
{
    private readonly List<Record> queued = new List<Record>();

    public PngChunkQueue(PngImageInfo options) : base(options)
    {
    }

    protected override IEnumerable<Record> GetAll()
    {
        foreach (Record record in records)
        {
            yield return record;
        }
        foreach (Record record in queued)
        {
            yield return record;
        }
    }

    public void AddRecord(Record record)
    {
        queued.Add(record);
    }

    public List<Record> GetRecords()
    {
        return queued;
    }

    /// <summary>
    /// Writes the queued chunks that match, in queue order, and records them as written.
    /// </summary>
    internal void WriteQueued(System.IO.Stream os, System.Predicate<Record> match)
    {
        foreach (Record record in queued.FindAll(match))
        {
            record.Write(os);
            records.Add(record);
            queued.Remove(record);
        }
    }

    /// <summary>
    /// Records a chunk the writer wrote by itself (header, end).
    /// </summary>
    internal void AddWritten(Record record)
    {
        records.Add(record);
    }
}

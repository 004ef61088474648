/// <summary>
/// Interfaces for walking pages: a page source returns an untyped render source, and a typed
/// collection returns a resettable enumerator whose Current gives T.
/// </summary>
internal interface IResettable
{
    void Reset();
}

internal interface IRenderFilter
{
    bool Accepts(Record record);
}

internal interface IRenderSource
{
    bool IsReady();

    object Current();

    void Release();
}

internal interface IPageSource
{
    IRenderSource GetPageEnumerator();
}

internal interface IPageCollection<T> : IPageSource
{
    IPageEnumerator<T> GetEnumerator();
}

internal interface IPageEnumerator<T> : IRenderSource, IResettable
{
    /// <summary>
    /// Hides the object-returning Current, so callers that hold the typed enumerator get T without
    /// a cast.
    /// </summary>
    new T Current();
}

internal interface IStreamReader
{
    int Read(byte[] buffer, int offset, int count);
}

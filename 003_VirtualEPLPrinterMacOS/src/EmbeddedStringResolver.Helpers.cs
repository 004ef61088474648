/*
 * Helper types of EmbeddedStringResolver (EmbeddedStringResolver.cs), written minimally from
 * their callers so that it compiles. They carry no key material and decode nothing: the
 * resolver's strings stay hidden (README, "Hidden strings").
 */

/// <summary>
/// Option bits of the resolver. No bit is named: what they mean is not worked out.
/// </summary>
internal enum DecodeOptions
{
}

internal interface IEnumerableOf<T>
{
    IEnumeratorOf<T> GetEnumerator();
}

internal interface IEnumeratorOf<T>
{
    bool MoveNext();

    T Current();

    /// <summary>
    /// Releases the enumerator; the resolver calls it when it is done.
    /// </summary>
    void Reset2();
}

internal static class Iterators
{
    /// <summary>
    /// The sequence the resolver folds into its key. What it yields is part of the key derivation,
    /// which is not worked out here, so it yields nothing.
    /// </summary>
    internal sealed class MaskingIterator : IEnumerableOf<int>, IEnumeratorOf<int>
    {
        internal int count;
        private int m_state;

        internal MaskingIterator(int a_state) => m_state = a_state;

        public IEnumeratorOf<int> GetEnumerator() => this;

        public bool MoveNext() => false;

        public int Current() => 0;

        public void Reset2() => m_state = -1;
    }
}

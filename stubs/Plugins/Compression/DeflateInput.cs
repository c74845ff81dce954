// Stand-in for Unity.IO.Compression's DeflateInput (the DeflateStream port): the window of input bytes still to encode.
namespace Unity.IO.Compression
{
    /// <summary>The bytes of Buffer from StartIndex on, Count of them, not yet encoded.</summary>
    internal class DeflateInput
    {
        internal byte[] Buffer { get; set; }

        internal int Count { get; set; }

        internal int StartIndex { get; set; }

        /// <summary>Marks n bytes at the start of the window as encoded.</summary>
        internal void ConsumeBytes(int n)
        {
            StartIndex += n;
            Count -= n;
        }
    }
}

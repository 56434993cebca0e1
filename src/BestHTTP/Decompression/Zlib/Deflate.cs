namespace BestHTTP.Decompression.Zlib
{
    //
    //  ------------------------------------------------------------------
    //
    // A port of the zlib Deflate class to C#.
    //
    // ------------------------------------------------------------------
    //
    internal enum BlockState { NeedMore, BlockDone, FinishStarted, FinishDone }

    internal enum DeflateFlavor { Store, Fast, Slow }

    /// <summary>
    /// Compress is 0, so an unset mode means compress.
    /// </summary>
    public enum CompressionMode
    {
        Compress,
        Decompress,
    }

    /// <summary>
    /// The numbers match zlib's own strategy constants, so they must not be renumbered.
    /// </summary>
    public enum CompressionStrategy
    {
        Default = 0,
        Filtered = 1,
        HuffmanOnly = 2,
    }

    /// <summary>
    /// Options to flush the FlateStream.
    /// </summary>
    public enum FlushType
    {
        /// <summary>
        /// Signals that nothing should be flushed.
        /// </summary>
        None,

        /// <summary>
        /// Signals a normal flush.
        /// </summary>
        Partial,

        /// <summary>
        /// Signals a flush with a sync marker.
        /// </summary>
        Sync,

        /// <summary>
        /// Signals a full flush with full-flush marker.
        /// </summary>
        Full,

        /// <summary>
        /// Signals the end of the stream.
        /// </summary>
        Finish,
    }

    /// <summary>
    /// Values are explicit and none is 0, so default(ZlibStreamFlavor) matches no named member.
    /// </summary>
    internal enum ZlibStreamFlavor { ZLIB = 1950, DEFLATE = 1951, GZIP = 1952 }

}

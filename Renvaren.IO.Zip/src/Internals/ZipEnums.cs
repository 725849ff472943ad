namespace Renvaren.IO.Zip.Internals
{
    internal enum ZipCompression
    {
        NoCompression = 0,
        BestSpeed = 1,
        BestCompression = 9,
        /// <summary>
        /// Default is -1, matching the -1 accepted by the ZipStream constructors.
        /// </summary>
        DefaultCompression = -1,
    }

    internal enum ZipFlush
    {
        /// <summary>
        /// Values are not in ascending order; Finish is 4 and FullFlush is 3, so compare by name,
        /// not by size.
        /// </summary>
        None = -1,
        NoFlush = 0,
        PartialFlush = 1,
        SyncFlush = 2,
        Finish = 4,
        FullFlush = 3,
    }

    internal enum ZipFileFlags
    {
        None = 0,
        /// <summary>
        /// Each flag is a single bit so several can be combined in one value.
        /// </summary>
        ZipEntry_Directory = 1<<0,
        ZipEntry_Encrypted = 1<<1,
        ZipEntry_Stored = 1 << 2,
        ZipEntry_Deflated = 1 << 3,
        ZipEntry_Extended = 1 << 4,				
    }
	
    internal enum ZipMethod
    {
        Stored = 0,
        Deflated = 1,
    }

    internal enum ZipStrategy
    {
        Filtered = 1,
        HuffmanOnly = 2,
        DefaultStrategy = 0,
    }
	
    internal enum ZipDataType : int
    {
        Binary = 0,
        Ascii = 1,
        Unknown = 2
    }

    internal enum BlockState
    {
        /// <summary>
        /// Values are in progress order; NeedMore is 0.
        /// </summary>
        NeedMore=0,         // block not completed, need more input or more output
        BlockDone,          // block flush performed
        FinishStarted,      // finish started, need only more output at next deflate
        FinishDone          // finish done, accept no more input or output
    	
    }
	
    enum InflateMode : int
    {
        Blocks,			/* decompressing blocks */
        Done,				/* finished check, done */
        Bad				/* got an error--stay here */
    }


    internal enum InflateBlockMode
    {
        Type,     // get type bits (3, including end bit) 
        Lens,     // get lengths for stored
        Stored,   // processing stored block
        Table,    // get table lengths
        BTree,    // get bit lengths tree for a dynamic block
        DTree,    // get length, distance trees for a dynamic block
        Codes,    // processing fixed or dynamic block
        Dry,      // output remaining 
        Done,     // finished
        Bad       // got a data error--stuck here
    }

    internal enum InflateCodesMode
    {
        Start,     // x: set up for LEN
        Len,       // i: get length/literal/eob next
        LenExt,    // i: getting length extra
        Dist,      // i: get distance next
        DistExt,   // i: getting distance extra
        Copy,      // o: copying bytes in window, waiting for space
        Lit,       // o: got literal, waiting for output space
        Wash,      // o: got eob, possibly still output waiting
        End,       // x: got eob and all data flushed
        BadCode    // x: got error
    }
	
	
	/// <summary>
	/// Success values are zero or positive and errors are negative, so a negative value always
	/// means failure.
	/// </summary>
	internal enum ErrorState
    {
        OK				= 0,
        StreamEnd		= 1,
        NeedDict		= 2,
        ErrNo			= -1,
        StreamError		= -2,
        DataError		= -3,
        MemError		= -4,
        BufError		= -5,
        VersionError	= -6
    }

	
	/// <summary>
	/// Numeric state markers; only equality comparisons are meaningful.
	/// </summary>
	internal enum ZipStreamStatus
    {
        InitState		= 42,		
        BusyState		= 113,
        FinishState		= 666
    }
	
	internal enum ZipArchiveError
    {
        OK = 0,
        NotFound,
        Read,
        Corrupt,
        NoMultiPart,
        InvalidSignature
    }
} // namespace Renvaren.IO.Zip.Internals

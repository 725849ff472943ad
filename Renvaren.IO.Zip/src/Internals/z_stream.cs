namespace Renvaren.IO.Zip.Internals
{
    /// <summary>
    /// Shared input/output cursor passed to the deflater and inflater; arrays plus indexes stand in
    /// for pointers.
    /// </summary>
    internal class z_stream
    {
        internal byte[] next_in;	  /* next input byte */
        internal uint next_in_index;
        /// <summary>
        /// Decremented as input is consumed; when it reaches 0 the caller must refill next_in.
        /// </summary>
        internal uint avail_in; // number of bytes available at next_in
        internal uint total_in;	// total nb of input bytes read so far
	
        internal byte[] next_out;	// next output byte will go here
        internal uint next_out_index;
        internal uint avail_out; // remaining free space at next_out
        internal uint total_out;	// total nb of bytes output so far

        internal InternalState state;

        /// <summary>
        /// True means compressed data is inflated; ZipStream copies bytes through unchanged when
        /// false.
        /// </summary>
        internal bool use_header = true; // whether to use header
    }
} // namespace Renvaren.IO.Zip.Internals

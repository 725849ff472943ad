namespace Renvaren.IO.Zip.Internals
{
    /// <summary>
    /// Per-block state for decoding literal/length and distance codes.
    /// </summary>
    internal class InflateCodesState
    {
        internal InflateCodesMode mode;	/* current inflate_codes mode */
		
        /* mode dependent information */
        internal uint len;
        /// <summary>
        /// The tree array plus tree_index stand in for a pointer into a table.
        /// </summary>
        internal inflate_huft[] tree; // pointer into tree
        internal int tree_index;

        internal uint need;		// bits needed
	
        internal uint lit;
	
        /* if EXT or COPY, where and how much */
        internal uint _get;
        internal uint dist;		/* distance back to copy from */

        internal byte lbits; // ltree bits decoded per branch
        internal byte dbits; // dtree bits decoder per branch
        internal inflate_huft[] ltree; // literal/length/eob tree
        internal int ltree_index; // literal/length/eob tree
        internal inflate_huft[] dtree; // distance tree
        internal int dtree_index; // distance tree


        /// <summary>
        /// bl and bd are narrowed to byte, so they must fit in 0..255.
        /// </summary>
        internal InflateCodesState(uint bl, uint bd, inflate_huft[] tl, inflate_huft[] td)
        {
            /* make local copies of globals */
            mode = InflateCodesMode.Start;	/* initial mode */
            lbits = (byte)bl; /* ltree bits decoded per branch */
            dbits = (byte)bd; /* dtree bits decoder per branch */
            // Both trees are held by reference; the arrays passed in are shared, not copied.
            ltree = tl;	/* literal/length/eob tree */
            ltree_index = 0;
            dtree = td;	/* distance tree */
            dtree_index = 0;
        }
    }
} // namespace Renvaren.IO.Zip.Internals

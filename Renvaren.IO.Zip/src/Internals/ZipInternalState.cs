using System;

namespace Renvaren.IO.Zip.Internals
{
	internal abstract class InternalState
	{
		internal abstract void Close();

		internal InternalState()
		{
		}
	}

	/// <summary>
	/// Internal class to handle deflate (compress) process.
	/// </summary>
	//===========================================================================
    internal class DeflateState : InternalState
	{
		internal z_stream       strm;     // pointer back to this zlib stream

		/// <summary>
		///  as the name implies
		///   STATE,       internal state 
		/// </summary>
		internal ZipStreamStatus status;         
		internal byte[]         pending_buf;  // output still pending 
		internal uint           pending_buf_size;// size of pending_buf 

		internal uint           pending_out;  // next pending byte to output to the stream 
		internal int              pending;      // nb of bytes in the pending buffer 

		/// <summary>
		/// UNKNOWN, BINARY or ASCII 
		/// </summary>
		internal ZipDataType   data_type;
		/// <summary>
		/// STORED (for zip only) or DEFLATED 
		/// </summary>
		internal ZipMethod      method;         
		/// <summary>
		/// value of flush param for previous deflate call 
		/// </summary>
		internal ZipFlush       last_flush;    

		internal uint           w_size;         // LZ77 window size (32K by default) 
		internal uint           w_bits;         // log2(w_size)  (8..16) 
		internal uint           w_mask;         // w_size - 1 
		/// <summary>
		/// Sliding window. Input bytes are read into the second half of the window,
		/// and move to the first half later to keep a dictionary of at least wSize
		/// bytes. With this organization, matches are limited to a distance of
		/// wSize-MAX_MATCH bytes, but this ensures that IO is always
		/// performed with a length multiple of the block size. Also, it limits
		/// the window size to 64K, which is quite useful on MSDOS.
		/// </summary>
		internal byte[]         window;
		internal uint           window_size;    // Actual size of window: 2*wSize, except when the user input buffer
		/// <summary>
		/// is directly used as sliding window.
		/// </summary>
		internal ushort[]       prev;           // Link to older string with same hash index. To limit the size of this
		internal ushort[]       head;           // Heads of the hash chains or NIL.
		internal uint           ins_h;          // hash index of string to be inserted 
		internal uint           hash_size;      // number of elements in hash table 
		internal uint           hash_bits;      // log2(hash_size) 
		internal uint           hash_mask;      // hash_size-1 
		/// <summary>
		/// Number of bits by which ins_h must be shifted at each input
		/// step. It must be such that after MIN_MATCH steps, the oldest
		/// byte no longer takes part in the hash key, that is:
		/// hash_shift * MIN_MATCH >= hash_bits
		/// </summary>
		internal uint           hash_shift;

		/// <summary>
		/// Window position at the beginning of the current output block. Gets
		/// negative when the window is moved backwards.
		/// </summary>
		internal int        block_start;

		/// <summary>
		/// Length of the best match at previous step. Matches not greater than this
		/// are discarded. This is used in the lazy match evaluation.
		/// </summary>
		internal uint           match_length;  
		/// <summary>
		/// Previous match
		/// </summary>
		internal uint           prev_match;    
		/// <summary>
		/// Set if previous match exists
		/// </summary>
		internal int               match_available;
		/// <summary>
		/// window index of current byte
		/// </summary>
		internal uint           strstart;      
		/// <summary>
		/// Window index of match string
		/// </summary>
		internal uint           match_start;    
		/// <summary>
		/// Number of valid bytes ahead in window
		/// </summary>
		internal uint           lookahead;    
		/// <summary>
		/// Length of the best match at previous step. Matches not greater than this
		/// are discarded. This is used in the lazy match evaluation.
		/// </summary>
		internal uint           prev_length;    


		/// <summary>
		/// To speed up deflation, hash chains are never searched beyond this
		/// length. A higher limit improves compression ratio but degrades the speed.
		/// </summary>
		internal uint           max_chain_length;

		/// <summary>
		/// Attempt to find a better match only when the current match is strictly
		/// smaller than this value. This mechanism is used only for compression
		/// levels >= 4.
		/// </summary>
		internal uint           max_lazy_match;

		/// <summary>
		/// LZ77 compression level
		/// </summary>
		internal uint           level;    
		/// <summary>
		/// Compression strategy
		/// </summary>
		internal ZipStrategy   strategy;       

		/// <summary>
		/// Use a faster search when the previous match is longer than this.
		/// </summary>
		internal uint           good_match;  

		/// <summary>
		/// Stop searching when current match exceeds this
		/// </summary>
		internal int               nice_match;

		/// <summary>
		/// Literal and length tree
		/// </summary>
		internal Tree.CTData[]    dyn_ltree;


		/// <summary>
		/// Distance tree
		/// </summary>
		internal Tree.CTData[]    dyn_dtree;


		/// <summary>
		/// bit length tree
		/// </summary>
		internal Tree.CTData[]    bl_tree;



		/// <summary>
		/// Literal and length tree descriptor
		/// </summary>
		internal Tree.TreeDesc    l_desc; 
		/// <summary>
		/// Distance tree descriptor
		/// </summary>
		internal Tree.TreeDesc    d_desc;  

		/// <summary>
		/// bit lengths tree descriptor
		/// </summary>
		internal Tree.TreeDesc    bl_desc;  


		/// <summary>
		/// Number of codes at each bit length for an optimal tree
		/// </summary>
		internal ushort[]  bl_count;       

		/// <summary>
		/// Work area for heap_sort
		/// </summary>
		internal int[]       heap;           

		/// <summary>
		/// number of elements in the heap
		/// </summary>
		internal int          heap_len;      
		/// <summary>
		/// element of largest frequency
		/// </summary>
		internal int          heap_max;      

		/// <summary>
		/// Depth of each subtree used as tie breaker for trees of equal frequency
		/// </summary>
		internal byte[]      depth;        

		/// <summary>
		/// Buffer index for literals or lengths
		/// </summary>
		internal int l_buf;           

		/// <summary>
		/// Size of match buffer for literals/lengths.
		/// </summary>
		internal uint           lit_bufsize;       

		/// <summary>
		/// Running index in l_buf
		/// </summary>
		internal uint           last_lit;

		/// <summary>
		/// Buffer index for distances. To simplify the code, d_buf and l_buf have
		/// the same number of elements. To use different lengths, an extra flag
		/// array would be necessary.
		/// </summary>
		internal int d_buf;           

		/// <summary>
		/// bit length of current block with optimal trees
		/// </summary>
		internal uint           opt_len;          
		/// <summary>
		/// bit length of current block with static trees
		/// </summary>
		internal uint           static_len;        
		/// <summary>
		/// number of string matches in current block
		/// </summary>
		internal uint           matches;         
		/// <summary>
		/// bit length of EOB code for last block
		/// </summary>
		internal int               last_eob_len;     


		/// <summary>
		/// Output buffer. Bits are inserted starting at the bottom (least
		/// significant bits).
		/// </summary>
		internal ushort           bi_buf = 0;       

		/// <summary>
		/// Number of valid bits in bi_buf.  All bits above the last valid bit
		/// are always zero.
		/// </summary>
		internal int              bi_valid = 0;  

		internal DeflateState()
		{
			//Bufs sizes are bases on the original buf sizes...
			heap = new int[Const.HEAP_SIZE];
			bl_count = new ushort[16];
			depth = new byte[Const.HEAP_SIZE];
			dyn_ltree = new Tree.CTData[Const.HEAP_SIZE];
			for(int i=0;i<dyn_ltree.Length;i++)
				dyn_ltree[i] = new Tree.CTData();
			dyn_dtree = new Tree.CTData[61];
			for(int i=0;i<dyn_dtree.Length;i++)
				dyn_dtree[i] = new Tree.CTData();
			bl_tree = new Tree.CTData[39];
			for(int i=0;i<bl_tree.Length;i++)
				bl_tree[i] = new Tree.CTData();
			l_desc = new Tree.TreeDesc();
			d_desc = new Tree.TreeDesc();
			bl_desc = new Tree.TreeDesc();
		}

		/// <summary>
		/// Free the state
		/// </summary>
		//=============================================================================
		internal override void Close()
		{
			pending_buf = null;
			head = null;
			prev = null;
			window = null;
			depth = null;
			bl_count = null;
			heap = null;

			this.dyn_ltree = null;
			this.dyn_dtree = null;
			this.bl_tree = null;

			if(l_desc!=null)l_desc.Close(); l_desc=null;
			if(d_desc!=null)d_desc.Close(); d_desc=null;
			if(bl_desc!=null)bl_desc.Close(); bl_desc=null;
		}
	}
}

/*
 * Decodes DEFLATE-compressed data into a circular window and copies the results to the z_stream
 * output buffer. InflateBlocks is a resumable state machine over block headers, stored blocks and
 * dynamic tree descriptions. When input or window space runs out, it saves the bit buffer and
 * pointers through UPDATE or LEAVE and returns, then continues from mode on the next call. For
 * compressed blocks it hands over to inflate_codes, which decodes one symbol state at a time and
 * switches to inflate_fast while at least 258 window bytes and 10 input bytes are free. flush
 * moves finished window bytes to next_out, and InflateState owns the blocks object.
 */
using System;

namespace Renvaren.IO.Zip.Internals
{
	/// <summary>
	/// Inflate (decompress) the codes in a deflated (compressed) block.
	/// </summary>
	//===========================================================================
	internal partial class InflateBlocksState
	{
		internal uint                    bitk;			// bits in bit buffer
		internal uint                    bitb;			// bit buffer
		/// <summary>
		/// single allocation for tree space
		/// </summary>
		internal inflate_huft[]        hufts              = new inflate_huft[Const.MANY];
		/// <summary>
		/// sliding window
		/// </summary>
		internal byte[]                window;                      
		 
		/// <summary>
		/// one byte after sliding window
		/// </summary>
		internal uint                   end;   
		/// <summary>
		/// read == write means there is no undelivered output; the writer always keeps one slot
		/// free, so a full window never looks empty.
		/// </summary>
		internal uint                   read;			// window read pointer
		internal uint                   write;			// window write pointer
		/// <summary>
		/// current inflate_block mode
		/// </summary>
		internal InflateBlockMode      mode;         
		/// <summary>
		/// mode dependent information
		/// </summary>
		internal uint                    left;           // if STORED, bytes left to copy
		internal uint                    table;          // table lengths (14 bits)
		internal uint                    index;          // index into blens (or border)
		internal uint[]                  blens;          // bit lengths of codes
		internal uint                    bb;             // bit length tree depth
		internal inflate_huft[]          tb;             // bit length decoding tree

		/// <summary>
		/// if CODES, current state
		/// </summary>
		internal InflateCodesState         codes;      
		/// <summary>
		/// true if this block is the last block
		/// </summary>
		internal uint                    last;           
		/// <summary>
		/// Allocate and initialize new blocks state
		/// </summary>
		internal InflateBlocksState(z_stream z, uint w) 
		{
			// w is the window size in bytes; end marks the first index past the window, so valid
			// positions run from 0 to w - 1.
			window = new byte[w];
			end = w;
			// Mode is set before Reset so that Reset finds no block data to drop and only zeroes
			// the bit buffer and pointers.
			mode = InflateBlockMode.Type;
			Reset();
		}

		/// <summary>
		/// Reset state
		/// </summary>
		//=============================================================================
		internal void Reset() 
		{
			// Per-block data is dropped only for the mode that owns it; the window bytes stay, but
			// read == write afterwards marks none of them as pending.
			if (mode == InflateBlockMode.BTree || mode == InflateBlockMode.DTree)
			{
				blens = null;
			}
			if (mode == InflateBlockMode.Codes)
			{
				codes = null;
			}
			mode = InflateBlockMode.Type;
			this.bitk = 0u;
			this.bitb = 0u;
			read = write = 0u;
		}

		/// <summary>
		/// Free the block resources
		/// </summary>
		//=============================================================================
		internal void Close()
		{
			Reset();
			// After Close the object can't decode again, because window and hufts are gone.
			hufts = null;
			window = null;
		}

		/// <summary>
		/// Load local vars 
		/// </summary>
		//=============================================================================
		internal void LOAD(z_stream z, ref uint p, ref uint n, ref uint b, ref uint k, ref uint q, ref uint m) 
		{
			p = z.next_in_index;
			n = z.avail_in; 
			b = this.bitb; 
			k = this.bitk;
			q = this.write; 
			// m is the free run the writer can fill: up to one byte before read when q is behind
			// read, otherwise up to end. With end 32768, read 100 and q 40, m is 59.
			m = q < read ? read - q - 1 : end - q;
		}

		/// <summary>
		/// Get ptr into input buffer and read byte from it
		/// </summary>
		//=============================================================================
		internal byte NEXTBYTE(z_stream z, ref uint n, ref uint p) 
		{
			// There is no bounds check here, so the caller must know that n > 0.
			n--;
			return z.next_in[p++];
		}

		/// <summary>
		/// Check for more  bytes
		/// </summary>
		//=============================================================================
		internal bool NEEDBITS(int j, z_stream z, ref uint b, ref uint k, ref uint p, ref uint q, ref ErrorState r, ref uint n)
		{
			// Appends whole input bytes above the k bits already held, low bits first. With k = 5,
			// a next byte of 0xA3 lands in bits 5 to 12 and k becomes 13.
			while (k < (j)) 
			{
                if (n != 0)
                {
                    // Once a byte is available r becomes OK, so a call that made progress doesn't
                    // pass on an incoming BufError.
                    r = ErrorState.OK;
                }
                else
                {
                    // Out of input: the locals are saved and pending output is flushed, and false
                    // tells the caller to return r so the next call resumes at the same mode.
                    r = LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                    return false;
                }
                b |= (uint)NEXTBYTE(z, ref n, ref p) << (int)k;
                k += 8;
			}
			return true;
		}

		/// <summary>
		/// Dump given bits
		/// </summary>
		//=============================================================================
		internal void DUMPBITS(uint j, ref uint b, ref uint k)
		{
			// Drops the j lowest bits; j must not exceed k.
			b >>= (int)(j); 
			k -= (j);
		}

		/// <summary>
		/// Update pointers and return
		/// </summary>
		//=============================================================================
		internal void UPDATE(z_stream z, ref uint b, ref uint k, ref uint n, ref uint p, ref uint q)
		{
			bitb = b; 
			bitk = k; 
			z.avail_in = n; 
			// Counts the bytes consumed since the last save as p - next_in_index, so this line
			// must run before next_in_index is overwritten.
			z.total_in += p - z.next_in_index; 
			z.next_in_index = p; 
			write = q;
		}

		/// <summary>
		/// Update pointers and return
		/// </summary>
		//=============================================================================
		internal ErrorState LEAVE(z_stream z, ref uint b, ref uint k, ref uint n, ref uint p, ref uint q, ref ErrorState r)
		{
			UPDATE(z, ref b, ref k, ref n, ref p, ref q); 
			// Early returns use this so that consumed input and written window bytes survive until
			// the next call.
			return flush(z, r);
		}

		/// <summary>
		/// At least everything not yet read from the
		/// output window at zs->next_out is copied, and pending compressed
		/// data is also added to the output window.
		/// </summary>
		//=============================================================================
		internal ErrorState flush(z_stream z, ErrorState r)
		{
			uint n;
            // Copies at most two runs: from read to write, or from read to end and then, after
            // wrapping, from 0 to write. With end 100, read 90, write 20 and avail_out 50, it
            // copies 10 bytes and then 20.
            uint toRead = z.next_out_index;
            uint wRead = read;
			
			if(wRead <= write)
				n = write - wRead;
			else
				n = end - wRead;

			if (n > z.avail_out)
				n = z.avail_out;

            // Delivering any bytes turns BufError into OK, because the call made progress.
            if (n != 0 && r == ErrorState.BufError)
            {
                r = ErrorState.OK;
            }

            z.avail_out -= n;
            z.total_out += n;
            Array.Copy(window, wRead, z.next_out, toRead, n);
            toRead += n;
            wRead += n;
            if (wRead == end)
            {
                wRead = 0;
                // When write sits at end it also restarts at 0, so both pointers stay inside the
                // window.
                if (write == end)
                    write = 0;
                n = write - wRead;
                if (n > z.avail_out)
                    n = z.avail_out;
                if (n != 0 && r == ErrorState.BufError)
                {
                    r = ErrorState.OK;
                }
                z.avail_out -= n;
                z.total_out += n;
                Array.Copy(window, wRead, z.next_out, toRead, n);
                toRead += n;
                wRead += n;
            }
			z.next_out_index = toRead; 
            read = wRead;
			return r;
		}

		//=============================================================================
		internal void WRAP(ref uint q, ref uint m)
		{
			// Wraps only when read isn't 0; with read at 0, wrapping would make q equal read,
			// which reads as an empty window.
			if (q == end && read != 0) 
			{ 
				q = 0; 
				m = q < read ? read - q - 1 : end - q; 
			}
		}
		//=============================================================================
		internal void FLUSH(z_stream z, ref uint q, ref ErrorState r, ref uint m)
		{
			// q is stored before flush because flush works from the field, then reloaded because
			// flush may have moved write to 0.
			write = q; 
			r = flush(z, r); 
			q = write; 
			m = q < read ? read - q - 1 : end - q;
		}
		//=============================================================================
		internal void OUTBYTE(uint a, ref uint q, ref uint m)
		{
			// The caller must first have made m > 0 through WRAP or FLUSH.
			window[q++] = (byte)(a); 
			m--;
		}

        /// <summary>
        /// Main body of infblocks(), decodes data from compressed chunks.
        /// </summary>
        //=============================================================================
        internal ErrorState InflateBlocks(z_stream z, ErrorState r)
        {
            
            uint t = 0;			// temporary storage
            uint b = 0;			// bit buffer
            uint k = 0;			// bits in bit buffer
            uint p = 0;			// input data pointer
            uint n = 0;			// bytes available there
            uint q = 0;			// output window write pointer
            uint m = 0;			// bytes to end of window or read pointer

            // The method works on local copies of the input, bit buffer and window pointers; the
            // paths that return save them through UPDATE or LEAVE first.
            LOAD(z, ref p, ref n, ref b, ref k, ref q, ref m);

            // Each pass handles one mode: a case either advances mode and breaks back here, or
            // saves state and returns, so a later call can resume in the middle of a block.
            while (true)
            {
                uint i;
                uint j;
                inflate_huft[] tl;
                inflate_huft[] td;
                uint bl;
                uint bd;
                switch (mode)
                {
                    // Done and Bad are sticky, so every later call reports the same result.
                    case InflateBlockMode.Done:
                        r = ErrorState.StreamEnd;
                        return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                    case InflateBlockMode.Bad:
                        r = ErrorState.DataError;
                        return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                    case InflateBlockMode.Type:
                        // Needs 3 header bits; if input runs out, NEEDBITS has already saved the
                        // state.
                        if (!NEEDBITS(3, z, ref b, ref k, ref p, ref q, ref r, ref n)) //k<3
                        {
                            // Not enough bytes in buffer to decode type....return exit
                            return r;
                        }
                        // In the block header, bit 0 flags the last block and bits 1-2 give the
                        // type. For b & 7 = 5, last is 1 and t >> 1 is 2, which is a dynamic
                        // block.
                        t = b & 7u;
                        last = t & 1u;

                        switch (t >> 1)
                        {
                            case 0:      // stored
                                DUMPBITS(3u, ref b, ref k);
                                // Stored data starts on a byte boundary, so the k & 7 bits left in
                                // the current byte are dropped.
                                t = k & 7u; 
                                DUMPBITS(t, ref b, ref k);
                                mode = InflateBlockMode.Lens;
                                break;
                            case 1:      // fixed
                                i = 0;
                                j = 0;
                                tl = null;
                                td = null;
                                // Obtains the lookup bit counts and tables for the fixed codes
                                // into i, j, tl and td; these are used the same way as the dynamic
                                // ones.
                                Tree.inflate_trees_fixed(ref i, ref j, ref tl, ref td, z);
                                codes = new InflateCodesState(i, j, tl, td);
                                if (codes == null)
                                {
                                    r = ErrorState.MemError;
                                    return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                                }
                                DUMPBITS(3u, ref b, ref k);
                                mode = InflateBlockMode.Codes;
                                break;
                            case 2:      // dynamic
                                DUMPBITS(3u, ref b, ref k);
                                mode = InflateBlockMode.Table;
                                break;
                            case 3:      // illegal
                                DUMPBITS(3u, ref b, ref k);
                                // Type 3 is reserved; mode stays Bad, so later calls keep
                                // reporting DataError.
                                mode = InflateBlockMode.Bad;
                                r = ErrorState.DataError;
                                return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                        }
                        break;

                    case InflateBlockMode.Lens:
                        if (!NEEDBITS(32, z, ref b, ref k, ref p, ref q, ref r, ref n)) //k < 32
                        {
                            return r;
                        }
                        // The low 16 bits are LEN and the high 16 bits are its one's complement
                        // NLEN; for example, LEN 5 needs NLEN 0xFFFA.
                        if ((((~b) >> 16) & 0xffff) != (b & 0xffff))
                        {
                            mode = InflateBlockMode.Bad;
                            r = ErrorState.DataError;
                            return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                        }
                        left = (b & 0xffff);
                        // k was a multiple of 8 here, so NEEDBITS stopped at exactly 32, and
                        // clearing both values drops just these four bytes.
                        b = k = 0;                       // dump bits
                        // A zero-length stored block skips the copy and goes straight to the next
                        // block, or to Dry.
                        mode = left != 0 ?
                               InflateBlockMode.Stored : (last != 0 ? InflateBlockMode.Dry : InflateBlockMode.Type);
                        break;

                    case InflateBlockMode.Stored:
                        {
                            // There is nothing to copy from, so the state is saved and the copy
                            // resumes when more input arrives.
                            if (n == 0)
                            {
                                return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                            }

                            // The window is full at this position: first try wrapping to 0, then
                            // flush output to free space and wrap again; if there is still no
                            // room, return.
                            if (m == 0)
                            {
                                WRAP(ref q, ref m);
                                if (m == 0)
                                {
                                    FLUSH(z, ref q, ref r, ref m);
                                    WRAP(ref q, ref m);
                                    if (m == 0)
                                    {
                                        return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                                    }
                                }
                            }

                            r = ErrorState.OK;
                            t = left;
                            // Copies min(left, n, m) bytes straight from the input. With left
                            // 1000, n 300 and m 5000, this pass moves 300 bytes and the case
                            // repeats for the rest.
                            if (t > n) t = n;
                            if (t > m) t = m;
                            Array.Copy(z.next_in, p, window, q, t);
                            p += t; n -= t;
                            q += t; m -= t;

                            if ((left -= t) != 0)
                            {
                                break;
                            }
                            mode = last != 0 ? InflateBlockMode.Dry : InflateBlockMode.Type;
                        }
                        break;

                    case InflateBlockMode.Table:
                        if (!NEEDBITS(14, z, ref b, ref k, ref p, ref q, ref r, ref n))//k < 14
                        {
                            return r;
                        }
                        // These fourteen bits hold HLIT in bits 0-4, HDIST in bits 5-9 and HCLEN
                        // in bits 10-13.
                        table = t = (b & 0x3fff);
                        // A value above 29 would mean more than 286 literal/length codes or more
                        // than 30 distance codes.
                        if ((t & 0x1f) > 29 || ((t >> 5) & 0x1f) > 29)
                        {
                            mode = InflateBlockMode.Bad;
                            r = ErrorState.DataError;
                            return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                        }
                        // blens holds (257 + HLIT) literal/length lengths followed by (1 + HDIST)
                        // distance lengths; with both fields at 29, it has 316 entries.
                        t = 258 + (t & 0x1f) + ((t >> 5) & 0x1f);
                        blens = new uint[t];

                        DUMPBITS(14u, ref b, ref k);
                        index = 0;
                        mode = InflateBlockMode.BTree;
                        break;

                    case InflateBlockMode.BTree:
                        {
                            // Reads 4 + HCLEN three-bit lengths and places each at its border
                            // position; the remaining entries up to BL_CODES stay zero. index
                            // keeps the count, so an interrupted read resumes where it left off.
                            while (index < 4 + (table >> 10))
                            {
                                if (!NEEDBITS(3, z, ref b, ref k, ref p, ref q, ref r, ref n))
                                {
                                    return r;
                                }
                                blens[border[index++]] = b & 7;
                                DUMPBITS(3u, ref b, ref k);
                            }
                            while (index < Const.BL_CODES)
                            {
                                blens[border[index++]] = 0;
                            }

                            // bb goes in as 7 and comes back as set by Tree.inflate_trees_bits,
                            // along with the tree in tb.
                            bb = 7;
                            t = (uint)Tree.inflate_trees_bits(blens, ref bb, ref tb, ref hufts, z);
                            if (t != 0)
                            {
                                // A non-zero result is passed on as an ErrorState; only DataError
                                // switches mode to Bad, and other errors return with mode left at
                                // BTree.
                                r = (ErrorState)(int)t;
                                if (r == ErrorState.DataError)
                                {
                                    blens = null;
                                    mode = InflateBlockMode.Bad;
                                }
                                return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                            }

                            // The lengths for the literal/length and distance codes are read next
                            // into the same blens, starting from index 0.
                            index = 0;
                            mode = InflateBlockMode.DTree;
                        }
                        break;
                    case InflateBlockMode.DTree:
                        t = table;
                        // t is reused for bb inside the loop, so the bound is recomputed from
                        // table and t is reset to table at the end of each pass.
                        while (index < 258 + (t & 0x1f) + ((t >> 5) & 0x1f))
                        {
                            inflate_huft h1 = null;
                            int i1, j1, c;

                            t = bb;
                            if (!NEEDBITS((int)t, z, ref b, ref k, ref p, ref q, ref r, ref n))
                            {
                                return r;
                            }

							// Looks up bb bits in the bit-length tree; the entry's Bits value says
							// how many of those bits the code really uses.
							h1 = tb[b & inflate_mask[t]];
							i1 = h1.Bits;
							c = (int)h1._base;

							// Symbols 0-15 are lengths themselves. 16 repeats the previous length
							// 3-6 times (2 extra bits), 17 writes 3-10 zeros (3 bits), and 18
							// writes 11-138 zeros (7 bits).
							if (c < 16)
							{
								DUMPBITS((uint)i1, ref b, ref k);
								blens[index++] = (uint)c;
							}
							else
							{ /* c == 16..18 */
								i1 = c == 18 ? 7 : c - 14;
								j1 = c == 18 ? 11 : 3;

								// The code and its extra bits must both be present before any bits
								// are dropped, so if input runs out, the same symbol is decoded
								// again on the next call.
								if (!NEEDBITS(i1 + h1.Bits, z, ref b, ref k, ref p, ref q, ref r, ref n))
								{
									return r;
								}

								DUMPBITS(h1.Bits, ref b, ref k);
								// For c = 17 with extra bits 101, j1 is 3 + 5 = 8 zeros.
								j1 += (int)(b & inflate_mask[i1]);
								DUMPBITS((uint)i1, ref b, ref k);

								i1 = (int)index;
								t = table;

								// A repeat may not run past the total count of lengths, and 16
								// needs a previous length to copy.
								if (i1 + j1 > 258 + (t & 0x1f) + ((t >> 5) & 0x1f) || (c == 16 && i1 < 1))
								{
									blens = null;
									mode = InflateBlockMode.Bad;
									r = ErrorState.DataError;
									return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
								}

								c = c == 16 ? (int)blens[i1 - 1] : 0;

								do
								{
									blens[i1++] = (uint)c;
								}
								while ((--j1) != 0);

								index = (uint)i1;
							}
							t = table;
                       }

                        // The bit-length tree is no longer needed once all the lengths are known.
                        tb = null;
                        {
                            tl = null;
                            td = null;

                            bl = 9;
                            bd = 6;
                            t = table;

                            // bl and bd go in as 9 and 6 and come back, together with tl and td,
                            // as set by Tree.inflate_trees_dynamic for the literal/length and
                            // distance codes.
                            t = (uint)Tree.inflate_trees_dynamic((257u + (t & 0x1f)),
                                                                 (1u + ((t >> 5) & 0x1f)),
                                                                 ref blens, ref bl, ref bd, 
                                                                 ref tl, ref td,
                                                                 ref hufts, z);

                            if (t != 0)
                            {
                                r = (ErrorState)(int)t;
                                if (r == ErrorState.DataError)
                                {
                                    blens = null;
                                    mode = InflateBlockMode.Bad;
                                }
                                return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                            }

                            codes = new InflateCodesState(bl, bd, tl, td);

                            if (codes == null)
                            {
                                r = ErrorState.MemError;
                                return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                            }
                        }

                        // The lengths are no longer needed once the trees exist.
                        blens = null;
                        mode = InflateBlockMode.Codes;
                        break;
                    case InflateBlockMode.Codes:
                        // inflate_codes reloads from the fields, so the locals are saved first and
                        // reloaded after it returns.
                        UPDATE(z, ref b, ref k, ref n, ref p, ref q);

                        // Any result other than end of block means it stopped for input, output
                        // space or an error; its state stays in codes for the next call.
                        if ((r = inflate_codes( z, r)) != ErrorState.StreamEnd)
                        {
                            return flush(z, r);
                        }
                        r = ErrorState.OK;
                        codes = null;
                        
                        LOAD(z, ref p, ref n, ref b, ref k, ref q, ref m);

                        if (last == 0)
                        {
                            mode = InflateBlockMode.Type;
                            break;
                        }
                        mode = InflateBlockMode.Dry;
                        break;
                    // Dry drains the window; only once read == write, with all output delivered,
                    // does the stream report StreamEnd.
                    case InflateBlockMode.Dry:
                        FLUSH(z, ref q, ref r, ref m);
                        if (read != write)
                        {
                            return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                        }
                        mode = InflateBlockMode.Done;
                        break;

                    default:
                        r = ErrorState.StreamError;
                        return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                }
            }           
        }

		//=============================================================================
		internal ErrorState inflate_codes(z_stream z, ErrorState r)
		{
			uint j = 0;
			int tindex = 0;
			uint b = 0;
			uint k = 0;
			uint p = 0;
			uint n = 0;
			uint q = 0;
			uint m = 0;
			uint e = 0; 
            int f = 0;		
			// Decoding progress lives in _codes.mode and the other _codes fields rather than in
			// locals, so each call continues the same block where the last one stopped.
			InflateCodesState _codes = this.codes;
		
			// load input, output, bit values
			LOAD(z, ref p, ref n, ref b, ref k, ref q, ref m);

			// process input and output based on current state
			while(true)
			{
                switch (_codes.mode)
                {
                    case InflateCodesMode.End:
                        r = ErrorState.StreamEnd;
                        return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                    case InflateCodesMode.BadCode:
                        r = ErrorState.DataError;
                        return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
                    case InflateCodesMode.Start:
                        // 258 is the longest DEFLATE match. With that much window room and 10
                        // input bytes, inflate_fast can decode symbols without running out, since
                        // GRABBITS doesn't check the input.
                        if (m >= 258 && n >= 10)
                        {
                            UPDATE(z, ref b, ref k, ref n, ref p, ref q);
                            r = inflate_fast(_codes.lbits, _codes.dbits, _codes.ltree, _codes.ltree_index, _codes.dtree, _codes.dtree_index, z);
                            LOAD(z, ref p, ref n, ref b, ref k, ref q, ref m);
                            // A non-zero result ends the fast path: StreamEnd moves to Wash, and
                            // any other result moves to BadCode.
                            if (r != 0)
                            {
                                _codes.mode = r == ErrorState.StreamEnd ? InflateCodesMode.Wash : InflateCodesMode.BadCode;
                                break;
                            }
                        }
                        // Each symbol starts with a literal/length lookup of lbits bits in the
                        // root table.
                        _codes.need = _codes.lbits;
                        _codes.tree = _codes.ltree;
                        _codes.tree_index = _codes.ltree_index;
                        _codes.mode = InflateCodesMode.Len;
                        break;
                    case InflateCodesMode.Len:
                        j = _codes.need;
                        if (!NEEDBITS((int)j, z, ref b, ref k, ref p, ref q, ref r, ref n))
                        {
                            return r;
                        }
                        // tree_index plus the next need bits picks an entry, and its Exop says
                        // what the entry is: 0 is a literal, bit 16 is a length with e & 15 extra
                        // bits, bit 64 clear is a sub-table of e bits, and bit 32 is end of block.
                        tindex = (int)(_codes.tree_index + (b & inflate_mask[(int)j]));
                        DUMPBITS(_codes.tree[tindex].Bits, ref b, ref k);
                        e = _codes.tree[tindex].Exop;
                        if (e == 0)
                        {                // literal
                            _codes.lit = _codes.tree[tindex]._base;
                            _codes.mode = InflateCodesMode.Lit;
                            break;
                        }
                        if ((e & 16) != 0)
                        {                // length
                            _codes._get = e & 15;
                            _codes.len = _codes.tree[tindex]._base;
                            _codes.mode = InflateCodesMode.LenExt;
                            break;
                        }
                        if ((e & 64) == 0)
                        {                // next table
                            // Sub-table entries are indexed relative to the current entry:
                            // tree_index becomes tindex + _base, and the next lookup uses e bits.
                            _codes.need = e;
                            _codes.tree_index = (int)(tindex + _codes.tree[tindex]._base);
                            break;
                        }
                        if ((e & 32) != 0)
                        {                // end of block
                            _codes.mode = InflateCodesMode.Wash;
                            break;
                        }
                        _codes.mode = InflateCodesMode.BadCode; 
                        r = ErrorState.DataError;
                        return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);

                    case InflateCodesMode.LenExt:
                        j = _codes._get;
                        if (!NEEDBITS((int)j, z, ref b, ref k, ref p, ref q, ref r, ref n))
                        {
                            return r;
                        }
                        // The length is the base plus e & 15 extra bits; for example, base 13 with
                        // one extra bit of value 1 gives 14.
                        _codes.len += (b & inflate_mask[(int)j]);
                        DUMPBITS(j, ref b, ref k);
                        _codes.need = _codes.dbits;
                        _codes.tree = _codes.dtree;
                        _codes.tree_index = _codes.dtree_index;
                        _codes.mode = InflateCodesMode.Dist;
						break;
                    case InflateCodesMode.Dist:

                        j = _codes.need;
                        if (!NEEDBITS((int)j, z, ref b, ref k, ref p, ref q, ref r, ref n))
						{
							return r;
						}
						tindex = (int)(_codes.tree_index + (b & inflate_mask[(int)j]));
						DUMPBITS(_codes.tree[tindex].Bits, ref b, ref k);
						e = _codes.tree[tindex].Exop;
						// Distance entries have no literal or end-of-block form, so only a
						// distance or a sub-table is valid here.
						if ((e & 16) != 0)
						{				// distance
							_codes._get = e & 15;
							_codes.dist = _codes.tree[tindex]._base;
							_codes.mode = InflateCodesMode.DistExt;
							break;
						}
						if ((e & 64) == 0)
						{				// next table
							_codes.need = e;
							_codes.tree_index = (int)(tindex + _codes.tree[tindex]._base);
							break;
						}
						_codes.mode = InflateCodesMode.BadCode; 
						r = ErrorState.DataError;
						return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
					case InflateCodesMode.DistExt:
						j = _codes._get;
						if (!NEEDBITS((int)j, z, ref b, ref k, ref p, ref q, ref r, ref n))
						{
							return r;
					    }
						_codes.dist += (b & inflate_mask[(int)j]);
						DUMPBITS(j, ref b, ref k);
						_codes.mode = InflateCodesMode.Copy;
						break;                
					case InflateCodesMode.Copy:
						// The copy source is dist bytes behind q, modulo the window size; with end
						// 32768, q 10 and dist 100, f starts at 32678.
						f = (int)(q - _codes.dist);
						while (f < 0)
						{     // modulo window size-"while" instead
						    f += (int)end;                 // of "if" handles invalid distances
						}
						// Copying byte by byte lets an overlap repeat recent output: dist 1 with
						// len 5 writes the last byte five times. If output stalls, len stays in
						// _codes, and on re-entry f is recomputed from q, which lands on the same
						// source because q and f advanced together.
						while (_codes.len != 0)
						{
							if (m == 0)
							{
								WRAP(ref q, ref m);
								if (m == 0)
								{
									FLUSH(z, ref q, ref r, ref m);
									WRAP(ref q, ref m);
									if (m == 0)
									{
										return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
									}
								}
							}
							r = ErrorState.OK;
							OUTBYTE(window[f++], ref q, ref m);

							// The source wraps independently of q.
							if (f == end)
							{
								f = 0;
							}
							_codes.len--;
						}
						_codes.mode = InflateCodesMode.Start;
						break;

					case InflateCodesMode.Lit:
						if (m == 0)
						{
							WRAP(ref q, ref m);
							if (m == 0)
							{
								FLUSH(z, ref q, ref r, ref m);
								WRAP(ref q, ref m);
								if (m == 0)
								{
									return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
								}
							}
						}
						// r becomes OK because a byte was produced, which hides any incoming
						// BufError.
						r=ErrorState.OK;
						OUTBYTE(_codes.lit, ref q, ref m);
						_codes.mode = InflateCodesMode.Start;
						break;

					case InflateCodesMode.Wash:

						// Gives back one whole unread byte from the bit buffer to the input before
						// the block ends.
						if (k > 7)
						{
							k -= 8;
							n++; 
							p--;
						}
						FLUSH(z, ref q, ref r, ref m);
						// End is reported only after the window has been flushed completely.
						if (read != write) 
						{
							return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);
						}
						_codes.mode = InflateCodesMode.End;
						break;

					default:
						r = ErrorState.StreamError;
						return LEAVE(z, ref b, ref k, ref n, ref p, ref q, ref r);

				}
			}
		}
		//=============================================================================
		internal void GRABBITS (int j, z_stream z, ref uint p,ref uint k, ref uint b,ref uint n)
		{
			// Unlike NEEDBITS, this never checks n; callers rely on the guard in inflate_fast that
			// keeps at least 10 input bytes available.
			while (k < (j))
			{
				b |= (uint)((NEXTBYTE(z, ref n, ref p))) << (int)k; 
				k += 8;
			}
		}

		//=============================================================================
		internal void UNGRAB(z_stream z, ref uint c, ref uint n, ref uint k, ref uint p)
		{
			// Returns unused whole bytes in the bit buffer to the input, at most as many as were
			// consumed since LOAD. With k 19 and 5 bytes consumed, c is 2, so n and p move back by
			// 2 and k drops to 3.
			c = z.avail_in - n;
			c = (k >> 3) < c ? k >> 3 : c; 
			n += c; 
			p -= c; 
			k -= (c << 3);
		}


        /// <summary>
        /// Decode literal, length, and distance codes and write out the resulting
        /// literal and match bytes until either not enough input or output is
        /// available, an end-of-block is encountered, or a data error is encountered.
        /// </summary>
		//=============================================================================
        internal ErrorState inflate_fast(uint bl, uint bd, inflate_huft[] tl, int tl_index, inflate_huft[] td, int td_index, z_stream z)
        {
            uint e = 0;         // extra bits or operation
            uint t = 0;         // index of the current table entry
            uint b = 0;         // bit buffer
            uint k = 0;         // bits in bit buffer
            uint p = 0;         // input data pointer
            uint avail_in = 0;  // bytes available there
            uint q = 0;         // output window write pointer
            uint m = 0;         // bytes to end of window or read pointer
            uint ml, md;        // masks for bl and bd bits
            uint c = 0;         // bytes to copy
            uint d = 0;         // distance back to copy from
            int r = 0;          // copy source pointer
            inflate_huft[] tp = null;

            /* load input, output, bit values */
            LOAD(z, ref p, ref avail_in, ref b, ref k, ref q, ref m);

            /* initialize masks */
            ml = inflate_mask[bl];
            // ml and md keep the low bl and bd bits used to index the root literal/length table
            // and the root distance table.
            md = inflate_mask[bd];
            // Each pass decodes one literal or one length/distance pair, and the loop repeats
            // while 258 window bytes and 10 input bytes remain.
            do
            {
                // get literal/length code
                GRABBITS(20, z, ref p, ref k, ref b, ref avail_in);

                tp = tl;
                t = (uint)(tl_index + (int)(b & ml));
                e = tp[t].Exop;
                // A root entry with Exop 0 is a literal; continue goes straight to the loop test.
                if (e == 0)
                {
                    // literal
                    DUMPBITS(tp[t].Bits, ref b, ref k);
                    window[q++] = (byte)tp[t]._base;
                    m--;
                    continue;
                }
                while (true)
                {
                    DUMPBITS(tp[t].Bits, ref b, ref k);

                    if ((e & 16) != 0)
                    {
                        e &= 15; // get extra bits
                        c = tp[t]._base + (b & inflate_mask[e]);
                        DUMPBITS(e, ref b, ref k);

                        // decode distance base of block to copy
                        GRABBITS(15, z, ref p, ref k, ref b, ref avail_in);

                        tp = td;
                        t = (uint)(td_index + (int)(b & md));
                        e = tp[t].Exop;
                        while (true)
                        {
                            DUMPBITS(tp[t].Bits, ref b, ref k);
                            if ((e & 16) != 0)
                            {
                                // get extra bits to add to distance base
                                e &= 15;
                                // The extra distance bits are fetched only now, because the bits
                                // left after the code may be fewer than e.
                                GRABBITS((int)(e), z, ref p, ref k, ref b, ref avail_in);

                                d = tp[t]._base + (b & inflate_mask[e]);
                                DUMPBITS(e, ref b, ref k);

                                // do the copy
                                m -= c;
                                // m was lowered by the full length up front; the guard keeps m >=
                                // 258, so the copy fits before the window end or before read.
                                r = (int)(q - d);
                                // A negative source wraps back from end. e then holds the bytes up
                                // to end, and a longer copy is split there and continues from 0.
                                // With end 32768, q 100 and d 200, r is 32668 and e is 100.
                                if (r < 0)
                                {
                                    // wrap if needed
                                    do
                                    {
                                        r += (int)end;
                                    }
                                    while (r < 0);
                                    e = end - (uint)r;

                                    if (c > e)
                                    {
                                        // c keeps what is left after the e bytes up to end; break
                                        // then skips the straight copy below.
                                        c -= e;
                                        do
                                        {
                                            window[q++] = window[r++];
                                        }
                                        while (--e > 0);
                                        r = 0;
                                        do
                                        {
                                            window[q++] = window[r++];
                                        }
                                        while (--c > 0);
                                        break;
                                    }
                                }
                                // copy
                                window[q++] = window[r++]; c--;
                                // DEFLATE lengths are at least 3, so after the two unrolled bytes
                                // c is still positive when the do-while starts.
                                window[q++] = window[r++]; c--;
                                do
                                {
                                    window[q++] = window[r++];
                                }
                                while (--c > 0);
                                break;
                            }
                            // A distance entry with bit 64 set and no bit 16 is invalid; unused
                            // whole bytes go back to the input before the state is saved.
                            if ((e & 64) != 0)
                            {
                                // invalid distance code
                                UNGRAB(z, ref c, ref avail_in, ref k, ref p);
                                UPDATE(z, ref b, ref k, ref avail_in, ref p, ref q);
                                return ErrorState.DataError;
                            }
                            // Otherwise the code follows the sub-table: add the base, then index
                            // by the next e bits.
                            t += tp[t]._base;
                            t += b & inflate_mask[e];
                            e = tp[t].Exop;
                        }
                        break;
                    }
                    // On a literal/length entry, bit 64 means end of block when bit 32 is also
                    // set, and an invalid code otherwise.
                    if ((e & 64) != 0)
                    {
                        if ((e & 32) != 0)
                        {
                            // Returning StreamEnd here makes inflate_codes move to Wash.
                            UNGRAB(z, ref c, ref avail_in, ref k, ref p);
                            UPDATE(z, ref b, ref k, ref avail_in, ref p, ref q);
                            return ErrorState.StreamEnd;
                        }
                        UNGRAB(z, ref c, ref avail_in, ref k, ref p);
                        UPDATE(z, ref b, ref k, ref avail_in, ref p, ref q);
                        return ErrorState.DataError;
                    }
                    t += tp[t]._base;
                    t += b & inflate_mask[e];
                    e = tp[t].Exop;
                    // A literal from a sub-table is written and ends this symbol.
                    if (e == 0)
                    {
                        DUMPBITS(tp[t].Bits, ref b, ref k);

                        window[q++] = (byte)tp[t]._base;
                        m--;
                        break;
                    }
                }
            } while (m >= 258 && avail_in >= 10);

            // not enough input or output--restore pointers and return 
            UNGRAB(z, ref c, ref avail_in, ref k, ref p);

            // The pointers are saved after UNGRAB, so total_in counts only bytes whose bits were
            // actually used.
            UPDATE(z, ref b, ref k, ref avail_in, ref p, ref q);  
            return ErrorState.OK;
        }
	}

	
	/// <summary>
	/// Internal class to handle inflate (decompress) process.
	/// </summary>
	//===========================================================================
	internal class InflateState : InternalState
	{
		internal InflateMode mode;         
		// current inflate mode  
		internal uint wbits;

		// log2 of the window size

		// current inflate_blocks state   
        internal InflateBlocksState blocks;


		/// <summary>
		/// Free the state
		/// </summary>
		//=============================================================================
		internal override void Close()
		{
			// Requires blocks to be set; blocks is null after this call, so the state can't decode
			// any further.
			blocks.Close();
			blocks = null;
		}
	}
}

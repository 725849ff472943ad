using System;
using System.IO;

namespace Renvaren.IO.Zip.Internals
{
	/// <summary>
	/// Raw deflate (compress) in the manner of zlib 1.1: the state lives in z.state; matches are
	/// found in a sliding window through hash chains, and blocks are emitted stored or with static
	/// or dynamic trees (see Tree). When z.use_header is false the bytes are copied unchanged.
	/// </summary>
	//===========================================================================
	internal class Deflater
	{
		private delegate BlockState CompressFunc(DeflateState s, ZipFlush flush);

		/// <summary>
		/// Values for max_lazy_match, good_match, nice_match and max_chain_length, depending on
		/// the desired pack level (0..9).
		/// </summary>
		private class Config
		{
			internal uint good_length;	// reduce lazy search above this match length
			internal uint max_lazy;		// do not perform lazy search above this match length
			internal int nice_length;	// quit search above this match length
			internal uint max_chain;
			internal CompressFunc func;

			internal Config(uint good, uint lazy, int nice, uint chain, CompressFunc f)
			{
				good_length = good;
				max_lazy = lazy;
				nice_length = nice;
				max_chain = chain;
				func = f;
			}
		}

		private static readonly Config[] configuration_table = new Config[]
		{
			/*      good lazy nice chain */
			new Config(0,   0,   0,    0, deflate_stored),	// 0: store only
			new Config(4,   4,   8,    4, deflate_fast),	// 1: maximum speed, no lazy matches
			new Config(4,   5,  16,    8, deflate_fast),
			new Config(4,   6,  32,   32, deflate_fast),
			new Config(4,   4,  16,   16, deflate_slow),	// 4: lazy matches
			new Config(8,  16,  32,   32, deflate_slow),
			new Config(8,  16, 128,  128, deflate_slow),
			new Config(8,  32, 128,  256, deflate_slow),
			new Config(32, 128, 258, 1024, deflate_slow),
			new Config(32, 258, 258, 4096, deflate_slow)	// 9: maximum compression
		};

		// Tail of hash chains
		private const uint NIL = 0;

		internal Deflater(z_stream z, int level, ZipMethod method, int windowBits, int memLevel, ZipStrategy strategy)
		{
			if (level == (int)ZipCompression.DefaultCompression)
				level = 6;
			// A negative windowBits means raw deflate (no zlib header), the only format written
			// here.
			if (windowBits < 0)
				windowBits = -windowBits;

			if (memLevel < 1 || memLevel > Const.MAX_MEM_LEVEL || method != ZipMethod.Deflated ||
				windowBits < 8 || windowBits > Const.MAX_WBITS || level < 0 || level > 9 ||
				strategy < ZipStrategy.DefaultStrategy || strategy > ZipStrategy.HuffmanOnly)
			{
				throw new IOException("DeflateInit: Stream Error");
			}

			DeflateState s = new DeflateState();
			z.state = s;
			s.strm = z;

			s.w_bits = (uint)windowBits;
			s.w_size = 1u << windowBits;
			s.w_mask = s.w_size - 1;

			s.hash_bits = (uint)memLevel + 7;
			s.hash_size = 1u << (int)s.hash_bits;
			s.hash_mask = s.hash_size - 1;
			s.hash_shift = (s.hash_bits + Const.MIN_MATCH - 1) / Const.MIN_MATCH;

			s.window = new byte[2 * s.w_size];
			s.prev = new ushort[s.w_size];
			s.head = new ushort[s.hash_size];

			// 16K elements by default; pending_buf holds the output and, overlaid, the distance
			// buffer (2 bytes an element) and the literal buffer (1 byte an element).
			s.lit_bufsize = 1u << (memLevel + 6);
			s.pending_buf_size = s.lit_bufsize * 4;
			s.pending_buf = new byte[s.pending_buf_size];
			s.d_buf = (int)s.lit_bufsize;
			s.l_buf = (int)(3 * s.lit_bufsize);

			s.level = (uint)level;
			s.strategy = strategy;
			s.method = method;

			Reset(z);
		}

		//=============================================================================
		private void Reset(z_stream z)
		{
			DeflateState s = (DeflateState)z.state;
			z.total_in = z.total_out = 0;

			s.pending = 0;
			s.pending_out = 0;
			// there is no header to write
			s.status = ZipStreamStatus.BusyState;
			s.last_flush = ZipFlush.NoFlush;

			Tree.tr_init(s);
			lm_init(s);
		}

		//=============================================================================
		internal void Close(z_stream z)
		{
			if (z != null && z.state != null)
			{
				((DeflateState)z.state).Close();
				z.state = null;
			}
		}

		/// <summary>
		/// Compresses as much input as possible and stops when the input is used up or the output
		/// is full. SyncFlush and FullFlush end the data so far on a byte boundary with an empty
		/// stored block (FullFlush also forgets the window for matching); Finish ends the stream
		/// and returns StreamEnd once all of it was output.
		/// </summary>
		//=============================================================================
		internal ErrorState deflate(z_stream z, ZipFlush flush)
		{
			if (z == null || z.state == null || flush > ZipFlush.Finish || flush < ZipFlush.NoFlush)
				return ErrorState.StreamError;

			if (!z.use_header)
			{
				// stored entry: the bytes pass through unchanged
				uint n = z.avail_in < z.avail_out ? z.avail_in : z.avail_out;
				if (n != 0)
				{
					Array.Copy(z.next_in, z.next_in_index, z.next_out, z.next_out_index, n);
					z.next_in_index += n;
					z.avail_in -= n;
					z.total_in += n;
					z.next_out_index += n;
					z.avail_out -= n;
					z.total_out += n;
				}
				return flush == ZipFlush.Finish ? ErrorState.StreamEnd : ErrorState.OK;
			}

			DeflateState s = (DeflateState)z.state;

			if (z.next_out == null || (z.next_in == null && z.avail_in != 0) ||
				(s.status == ZipStreamStatus.FinishState && flush != ZipFlush.Finish))
				return ErrorState.StreamError;
			if (z.avail_out == 0)
				return ErrorState.BufError;

			s.strm = z;
			ZipFlush old_flush = s.last_flush;
			s.last_flush = flush;

			// Flush as much pending output as possible
			if (s.pending != 0)
			{
				flush_pending(z);
				if (z.avail_out == 0)
				{
					// Since avail_out is 0, deflate will be called again with more output space,
					// but possibly with both pending and avail_in equal to zero. There won't be
					// anything to do, but this is not an error situation so make sure we return
					// OK instead of BufError at next call of deflate:
					s.last_flush = ZipFlush.None;
					return ErrorState.OK;
				}
			}
			else if (z.avail_in == 0 && flush <= old_flush && flush != ZipFlush.Finish)
			{
				// no progress is possible (a repeated flush with no new input)
				return ErrorState.BufError;
			}

			// User must not provide more input after the first Finish
			if (s.status == ZipStreamStatus.FinishState && z.avail_in != 0)
				return ErrorState.BufError;

			// Start a new block or continue the current one.
			if (z.avail_in != 0 || s.lookahead != 0 ||
				(flush != ZipFlush.NoFlush && s.status != ZipStreamStatus.FinishState))
			{
				BlockState bstate = configuration_table[s.level].func(s, flush);

				if (bstate == BlockState.FinishStarted || bstate == BlockState.FinishDone)
					s.status = ZipStreamStatus.FinishState;
				if (bstate == BlockState.NeedMore || bstate == BlockState.FinishStarted)
				{
					if (z.avail_out == 0)
						s.last_flush = ZipFlush.None;	// avoid BufError next call, see above
					return ErrorState.OK;
					// If flush != NoFlush and avail_out == 0, the next call of deflate should use
					// the same flush parameter to make sure that the flush is complete.
				}
				if (bstate == BlockState.BlockDone)
				{
					if (flush == ZipFlush.PartialFlush)
					{
						Tree.tr_align(s);
					}
					else
					{
						// Sync or full flush: an empty stored block is the marker
						Tree.tr_stored_block(s, -1, 0, false);
						if (flush == ZipFlush.FullFlush)
							clear_hash(s);	// forget history
					}
					flush_pending(z);
					if (z.avail_out == 0)
					{
						s.last_flush = ZipFlush.None;	// avoid BufError at next call, see above
						return ErrorState.OK;
					}
				}
			}

			if (flush != ZipFlush.Finish)
				return ErrorState.OK;
			// raw deflate has no trailer
			return ErrorState.StreamEnd;
		}

		/// <summary>
		/// Copy as much pending output as possible to next_out.
		/// </summary>
		//=============================================================================
		private static void flush_pending(z_stream z)
		{
			DeflateState s = (DeflateState)z.state;
			uint len = (uint)s.pending;

			if (len > z.avail_out)
				len = z.avail_out;
			if (len == 0)
				return;

			Array.Copy(s.pending_buf, s.pending_out, z.next_out, z.next_out_index, len);
			z.next_out_index += len;
			s.pending_out += len;
			z.total_out += len;
			z.avail_out -= len;
			s.pending -= (int)len;
			if (s.pending == 0)
				s.pending_out = 0;
		}

		/// <summary>
		/// Read a new buffer from the current input stream into window[start..], at most size
		/// bytes. Returns the number of bytes read.
		/// </summary>
		//=============================================================================
		private static uint read_buf(z_stream z, byte[] buf, uint start, uint size)
		{
			uint len = z.avail_in;

			if (len > size)
				len = size;
			if (len == 0)
				return 0;

			z.avail_in -= len;
			Array.Copy(z.next_in, z.next_in_index, buf, start, len);
			z.next_in_index += len;
			z.total_in += len;
			return len;
		}

		/// <summary>
		/// Initialize the "longest match" routines for a new stream.
		/// </summary>
		//=============================================================================
		private static void lm_init(DeflateState s)
		{
			s.window_size = 2 * s.w_size;

			clear_hash(s);

			// Set the default configuration parameters:
			s.max_lazy_match = configuration_table[s.level].max_lazy;
			s.good_match = configuration_table[s.level].good_length;
			s.nice_match = configuration_table[s.level].nice_length;
			s.max_chain_length = configuration_table[s.level].max_chain;

			s.strstart = 0;
			s.block_start = 0;
			s.lookahead = 0;
			s.match_length = s.prev_length = Const.MIN_MATCH - 1;
			s.match_available = 0;
			s.ins_h = 0;
		}

		//=============================================================================
		private static void clear_hash(DeflateState s)
		{
			Array.Clear(s.head, 0, s.head.Length);
		}

		/// <summary>
		/// Insert string str in the dictionary and return the previous head of the hash chain
		/// (the most recent string with same hash key). All the MIN_MATCH bytes of str must be
		/// valid; the first MIN_MATCH - 1 are already in ins_h.
		/// </summary>
		//=============================================================================
		private static uint insert_string(DeflateState s, uint str)
		{
			s.ins_h = ((s.ins_h << (int)s.hash_shift) ^ s.window[str + Const.MIN_MATCH - 1]) & s.hash_mask;
			uint match_head = s.prev[str & s.w_mask] = s.head[s.ins_h];
			s.head[s.ins_h] = (ushort)str;
			return match_head;
		}

		//=============================================================================
		private static uint max_dist(DeflateState s)
		{
			return s.w_size - Const.MIN_LOOKAHEAD;
		}

		/// <summary>
		/// Set match_start to the longest match starting at the given string and return its
		/// length. Matches shorter or equal to prev_length are discarded, in which case the
		/// result is equal to prev_length and match_start is garbage.
		/// </summary>
		//=============================================================================
		private static uint longest_match(DeflateState s, uint cur_match)
		{
			uint chain_length = s.max_chain_length;	// max hash chain length
			byte[] window = s.window;
			int scan = (int)s.strstart;				// current string
			int match;								// matched string
			int len;								// length of current match
			int best_len = (int)s.prev_length;		// best match length so far
			int nice_match = s.nice_match;			// stop if match long enough
			// Stop when cur_match becomes <= limit. To simplify the code, we prevent matches
			// with the string of window index 0.
			uint limit = s.strstart > max_dist(s) ? s.strstart - max_dist(s) : NIL;
			ushort[] prev = s.prev;
			uint wmask = s.w_mask;
			int strend = (int)s.strstart + Const.MAX_MATCH;
			byte scan_end1 = window[scan + best_len - 1];
			byte scan_end = window[scan + best_len];

			// Do not waste too much time if we already have a good match:
			if (s.prev_length >= s.good_match)
				chain_length >>= 2;
			// Do not look for matches beyond the end of the input.
			if ((uint)nice_match > s.lookahead)
				nice_match = (int)s.lookahead;

			do
			{
				match = (int)cur_match;

				// Skip to next match if the match length cannot increase or if the match length
				// is less than 2.
				if (window[match + best_len] != scan_end ||
					window[match + best_len - 1] != scan_end1 ||
					window[match] != window[scan] ||
					window[++match] != window[scan + 1])
					continue;

				// The check at best_len - 1 can be removed because it will be made again later.
				// It is not necessary to compare scan[2] and match[2] since they are always
				// equal when the other bytes match, given that the hash keys are equal and
				// that hash_bits >= 8.
				scan += 2;
				match++;

				// strend bounds the scan: a match is at most MAX_MATCH long.
				do
				{
				}
				while (window[++scan] == window[++match] && scan < strend);

				len = Const.MAX_MATCH - (strend - scan);
				scan = strend - Const.MAX_MATCH;

				if (len > best_len)
				{
					s.match_start = cur_match;
					best_len = len;
					if (len >= nice_match)
						break;
					scan_end1 = window[scan + best_len - 1];
					scan_end = window[scan + best_len];
				}
			}
			while ((cur_match = prev[cur_match & wmask]) > limit && --chain_length != 0);

			if ((uint)best_len <= s.lookahead)
				return (uint)best_len;
			return s.lookahead;
		}

		/// <summary>
		/// Fill the window when the lookahead becomes insufficient. Updates strstart and
		/// lookahead. When the window is full, its upper half moves down and the hash chains
		/// are rebased.
		/// </summary>
		//=============================================================================
		private static void fill_window(DeflateState s)
		{
			uint n, m;
			uint more;		// amount of free space at the end of the window
			uint wsize = s.w_size;

			do
			{
				more = s.window_size - s.lookahead - s.strstart;

				// If the window is almost full and there is insufficient lookahead, move the
				// upper half to the lower one to make room in the upper half.
				if (s.strstart >= wsize + max_dist(s))
				{
					Array.Copy(s.window, wsize, s.window, 0, wsize);
					s.match_start -= wsize;
					s.strstart -= wsize;	// we now have strstart >= MAX_DIST
					s.block_start -= (int)wsize;

					// Slide the hash table. Entries that fall out of the window become NIL.
					for (n = 0; n < s.hash_size; n++)
					{
						m = s.head[n];
						s.head[n] = (ushort)(m >= wsize ? m - wsize : NIL);
					}
					for (n = 0; n < wsize; n++)
					{
						m = s.prev[n];
						s.prev[n] = (ushort)(m >= wsize ? m - wsize : NIL);
						// If n is not on any hash chain, prev[n] is garbage but its value will
						// never be used.
					}
					more += wsize;
				}
				if (s.strm.avail_in == 0)
					return;

				n = read_buf(s.strm, s.window, s.strstart + s.lookahead, more);
				s.lookahead += n;

				// Initialize the hash value now that we have some input:
				if (s.lookahead >= Const.MIN_MATCH)
				{
					s.ins_h = s.window[s.strstart];
					s.ins_h = ((s.ins_h << (int)s.hash_shift) ^ s.window[s.strstart + 1]) & s.hash_mask;
				}
				// If the whole input has less than MIN_MATCH bytes, ins_h is garbage, but this
				// is not important since only literal bytes will be emitted.
			}
			while (s.lookahead < Const.MIN_LOOKAHEAD && s.strm.avail_in != 0);
		}

		/// <summary>
		/// Flush the current block, with given end-of-file flag. block_start is -1 in the block
		/// when the block is no longer in the window.
		/// </summary>
		//=============================================================================
		private static void flush_block_only(DeflateState s, bool eof)
		{
			Tree.tr_flush_block(s, s.block_start >= 0 ? s.block_start : -1,
				(uint)((int)s.strstart - s.block_start), eof);
			s.block_start = (int)s.strstart;
			flush_pending(s.strm);
		}

		/// <summary>
		/// Same as flush_block_only, returning true when the output is full, so that the caller
		/// must return (FinishStarted if eof, else NeedMore).
		/// </summary>
		//=============================================================================
		private static bool flush_block(DeflateState s, bool eof)
		{
			flush_block_only(s, eof);
			return s.strm.avail_out == 0;
		}

		/// <summary>
		/// Copy without compression as much as possible from the input stream, return the
		/// current block state. Used at level 0 only.
		/// </summary>
		//=============================================================================
		private static BlockState deflate_stored(DeflateState s, ZipFlush flush)
		{
			// Stored blocks are limited to 0xffff bytes, pending_buf is limited to
			// pending_buf_size, and each stored block has a 5 byte header:
			uint max_block_size = 0xffff;
			long max_start;

			if (max_block_size > s.pending_buf_size - 5)
				max_block_size = s.pending_buf_size - 5;

			// Copy as much as possible from input to output:
			while (true)
			{
				// Fill the window as much as possible:
				if (s.lookahead <= 1)
				{
					fill_window(s);
					if (s.lookahead == 0 && flush == ZipFlush.NoFlush)
						return BlockState.NeedMore;
					if (s.lookahead == 0)
						break;	// flush the current block
				}
				s.strstart += s.lookahead;
				s.lookahead = 0;

				// Emit a stored block if pending_buf will be full:
				max_start = s.block_start + max_block_size;
				if (s.strstart >= max_start)
				{
					s.lookahead = (uint)(s.strstart - max_start);
					s.strstart = (uint)max_start;
					if (flush_block(s, false))
						return BlockState.NeedMore;
				}
				// Flush if we may have to slide, otherwise block_start may become negative and
				// the data will be gone:
				if (s.strstart - (uint)s.block_start >= max_dist(s))
				{
					if (flush_block(s, false))
						return BlockState.NeedMore;
				}
			}
			if (flush_block(s, flush == ZipFlush.Finish))
				return flush == ZipFlush.Finish ? BlockState.FinishStarted : BlockState.NeedMore;
			return flush == ZipFlush.Finish ? BlockState.FinishDone : BlockState.BlockDone;
		}

		/// <summary>
		/// Compress as much as possible from the input stream, return the current block state.
		/// This function does not perform lazy evaluation of matches and inserts new strings in
		/// the dictionary only for unmatched strings or for short matches (levels 1 to 3).
		/// </summary>
		//=============================================================================
		private static BlockState deflate_fast(DeflateState s, ZipFlush flush)
		{
			uint hash_head;		// head of the hash chain
			bool bflush;		// set if current block must be flushed

			while (true)
			{
				// Make sure that we always have enough lookahead, except at the end of the input
				// file. We need MAX_MATCH bytes for the next match, plus MIN_MATCH bytes to insert
				// the string following the next match.
				if (s.lookahead < Const.MIN_LOOKAHEAD)
				{
					fill_window(s);
					if (s.lookahead < Const.MIN_LOOKAHEAD && flush == ZipFlush.NoFlush)
						return BlockState.NeedMore;
					if (s.lookahead == 0)
						break;	// flush the current block
				}

				// Insert the string window[strstart .. strstart+2] in the dictionary, and set
				// hash_head to the head of the hash chain:
				hash_head = NIL;
				if (s.lookahead >= Const.MIN_MATCH)
					hash_head = insert_string(s, s.strstart);

				// Find the longest match, discarding those <= prev_length. At this point we have
				// always match_length < MIN_MATCH
				if (hash_head != NIL && s.strstart - hash_head <= max_dist(s))
				{
					// To simplify the code, we prevent matches with the string of window index
					// 0 (in particular we have to avoid a match of the string with itself at the
					// start of the input file).
					if (s.strategy != ZipStrategy.HuffmanOnly)
						s.match_length = longest_match(s, hash_head);
				}
				if (s.match_length >= Const.MIN_MATCH)
				{
					bflush = Tree.tr_tally(s, s.strstart - s.match_start, s.match_length - Const.MIN_MATCH);

					s.lookahead -= s.match_length;

					// Insert new strings in the hash table only if the match length is not too
					// large. This saves time but degrades compression.
					if (s.match_length <= s.max_lazy_match && s.lookahead >= Const.MIN_MATCH)
					{
						s.match_length--;	// string at strstart already in hash table
						do
						{
							s.strstart++;
							insert_string(s, s.strstart);
							// strstart never exceeds WSIZE-MAX_MATCH, so there are always
							// MIN_MATCH bytes ahead.
						}
						while (--s.match_length != 0);
						s.strstart++;
					}
					else
					{
						s.strstart += s.match_length;
						s.match_length = 0;
						s.ins_h = s.window[s.strstart];
						s.ins_h = ((s.ins_h << (int)s.hash_shift) ^ s.window[s.strstart + 1]) & s.hash_mask;
						// If lookahead < MIN_MATCH, ins_h is garbage, but it does not matter
						// since it will be recomputed at next deflate call.
					}
				}
				else
				{
					// No match, output a literal byte
					bflush = Tree.tr_tally(s, 0, s.window[s.strstart]);
					s.lookahead--;
					s.strstart++;
				}
				if (bflush && flush_block(s, false))
					return BlockState.NeedMore;
			}
			if (flush_block(s, flush == ZipFlush.Finish))
				return flush == ZipFlush.Finish ? BlockState.FinishStarted : BlockState.NeedMore;
			return flush == ZipFlush.Finish ? BlockState.FinishDone : BlockState.BlockDone;
		}

		/// <summary>
		/// Same as deflate_fast, but achieves better compression. We use a lazy evaluation for
		/// matches: a match is finally adopted only if there is no better match at the next
		/// window position (levels 4 to 9).
		/// </summary>
		//=============================================================================
		private static BlockState deflate_slow(DeflateState s, ZipFlush flush)
		{
			uint hash_head;		// head of hash chain
			bool bflush;		// set if current block must be flushed

			// Process the input block.
			while (true)
			{
				// Make sure that we always have enough lookahead, except at the end of the input
				// file. We need MAX_MATCH bytes for the next match, plus MIN_MATCH bytes to insert
				// the string following the next match.
				if (s.lookahead < Const.MIN_LOOKAHEAD)
				{
					fill_window(s);
					if (s.lookahead < Const.MIN_LOOKAHEAD && flush == ZipFlush.NoFlush)
						return BlockState.NeedMore;
					if (s.lookahead == 0)
						break;	// flush the current block
				}

				// Insert the string window[strstart .. strstart+2] in the dictionary, and set
				// hash_head to the head of the hash chain:
				hash_head = NIL;
				if (s.lookahead >= Const.MIN_MATCH)
					hash_head = insert_string(s, s.strstart);

				// Find the longest match, discarding those <= prev_length.
				s.prev_length = s.match_length;
				s.prev_match = s.match_start;
				s.match_length = Const.MIN_MATCH - 1;

				if (hash_head != NIL && s.prev_length < s.max_lazy_match &&
					s.strstart - hash_head <= max_dist(s))
				{
					if (s.strategy != ZipStrategy.HuffmanOnly)
						s.match_length = longest_match(s, hash_head);

					if (s.match_length <= 5 && (s.strategy == ZipStrategy.Filtered ||
						(s.match_length == Const.MIN_MATCH && s.strstart - s.match_start > Const.TOO_FAR)))
					{
						// If prev_match is also MIN_MATCH, match_start is garbage but we will
						// ignore the current match anyway.
						s.match_length = Const.MIN_MATCH - 1;
					}
				}
				// If there was a match at the previous step and the current match is not
				// better, output the previous match:
				if (s.prev_length >= Const.MIN_MATCH && s.match_length <= s.prev_length)
				{
					uint max_insert = s.strstart + s.lookahead - Const.MIN_MATCH;
					// Do not insert strings in hash table beyond this.

					bflush = Tree.tr_tally(s, s.strstart - 1 - s.prev_match, s.prev_length - Const.MIN_MATCH);

					// Insert in hash table all strings up to the end of the match. strstart-1 and
					// strstart are already inserted. If there is not enough lookahead, the last
					// two strings are not inserted in the hash table.
					s.lookahead -= s.prev_length - 1;
					s.prev_length -= 2;
					do
					{
						if (++s.strstart <= max_insert)
							insert_string(s, s.strstart);
					}
					while (--s.prev_length != 0);
					s.match_available = 0;
					s.match_length = Const.MIN_MATCH - 1;
					s.strstart++;

					if (bflush && flush_block(s, false))
						return BlockState.NeedMore;
				}
				else if (s.match_available != 0)
				{
					// If there was no match at the previous position, output a single literal.
					// If there was a match but the current match is longer, truncate the previous
					// match to a single literal.
					bflush = Tree.tr_tally(s, 0, s.window[s.strstart - 1]);
					if (bflush)
						flush_block_only(s, false);
					s.strstart++;
					s.lookahead--;
					if (s.strm.avail_out == 0)
						return BlockState.NeedMore;
				}
				else
				{
					// There is no previous match to compare with, wait for the next step to
					// decide.
					s.match_available = 1;
					s.strstart++;
					s.lookahead--;
				}
			}
			if (s.match_available != 0)
			{
				Tree.tr_tally(s, 0, s.window[s.strstart - 1]);
				s.match_available = 0;
			}
			if (flush_block(s, flush == ZipFlush.Finish))
				return flush == ZipFlush.Finish ? BlockState.FinishStarted : BlockState.NeedMore;
			return flush == ZipFlush.Finish ? BlockState.FinishDone : BlockState.BlockDone;
		}
	}
}

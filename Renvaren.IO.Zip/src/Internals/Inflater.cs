/*
 * Decompresses deflate data over a z_stream. The constructor checks the window bits, builds an
 * InflateState whose block decoder has a window of that size, attaches it to the stream and resets
 * it. inflate loops on the state's mode, calling the block decoder until it reports something
 * other than stream end. Close detaches the state.
 */
using System.IO;

namespace Renvaren.IO.Zip.Internals
{
	internal class Inflater
	{
		internal Inflater(z_stream z, int w)
		{
			InflateState state = new InflateState();
			state.blocks = null;

			// handle undocumented nowrap logic (no header or crc)
			if (w < 0)
				w = - w;

			if (w < 8 || w > Const.MAX_WBITS) 
			{
				Close(z);
				throw new IOException("InfalteInit: Stream Error");
			}
			state.wbits = (uint) w;
			// The window is 1<<w bytes, so w = 15 gives 32768.
			state.blocks = new InflateBlocksState(z, 1u<<w);		
			// reset state
			z.state = state;
			// Reset reads z.state back, so it must run after the assignment above.
			this.Reset(z);
		}

		internal void Close(z_stream z)
		{
			if (z != null && z.state != null) 
			{
				((InflateState) z.state).Close();
				z.state = null;
			}
		}

		internal void Reset(z_stream z)
		{
			z.total_in = z.total_out = 0;
			((InflateState) z.state).mode = InflateMode.Blocks;
			((InflateState) z.state).blocks.Reset();
		}

		internal ErrorState inflate(z_stream z, ZipFlush f)
		{
            // Finish maps to -5 and every other flush to 0; this value is later returned in place
            // of OK.
            f = (ZipFlush)(f == ZipFlush.Finish ? -5 : 0);
			ErrorState r = ErrorState.BufError;
		
            InflateState inflateState = ((InflateState)z.state);
			while (true)
            {
                switch (inflateState.mode)
                {
                    case InflateMode.Blocks:
                        r = inflateState.blocks.InflateBlocks(z, r);
                        if (r == ErrorState.DataError)
                        {
                            inflateState.mode = InflateMode.Bad;
                        }
                        else
                        {
                            if (r == ErrorState.OK)
                            {
                                // Any other result except StreamEnd is returned as is.
                                r = (ErrorState)f;
                            }
                            if (r != ErrorState.StreamEnd)
                            {
                                return r;
                            }
                            r = (ErrorState)f;
                            inflateState.blocks.Reset();
                            // Done and Bad are never left by inflate, so later calls keep
                            // returning StreamEnd or DataError.
                            inflateState.mode = InflateMode.Done;
                        }
                        continue;
                    case InflateMode.Done:
                        return ErrorState.StreamEnd;
                    case InflateMode.Bad:
                        return ErrorState.DataError;
                    default:
                        return ErrorState.StreamError;
                }
            }
		}
	}
}

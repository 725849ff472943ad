/*
 * Static lookup tables shared by the block decoder and the code decoder.
 */
namespace Renvaren.IO.Zip.Internals
{
	/// <summary>
	/// Inflate (decompress) the codes in a deflated (compressed) block.
	/// </summary>
	//===========================================================================
	internal partial class InflateBlocksState
	{
		/// <summary>
		/// The order in which a dynamic block header lists the lengths of the code-length codes.
		/// </summary>
		internal static uint[]   border = new uint[]
		{ 16, 17, 18, 0, 8, 7, 9, 6, 10, 5,11, 4,12, 3,13, 2,14, 1,15};

		/// <summary>
		/// inflate_mask[n] is 2^n - 1 for n from 0 to 16, so b &amp; inflate_mask[3] keeps the
		/// three lowest bits of b.
		/// </summary>
		internal static uint[]  inflate_mask = new uint[]
		{
			0x00000000, 0x00000001, 0x00000003, 0x00000007, 0x0000000f, 0x0000001f, 
			0x0000003f, 0x0000007f, 0x000000ff,0x000001ff, 0x000003ff, 0x000007ff, 
			0x00000fff,0x00001fff, 0x00003fff, 0x00007fff, 0x0000ffff
		};
	}
}
